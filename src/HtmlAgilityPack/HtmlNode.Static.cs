namespace HtmlAgilityPack
{
}
