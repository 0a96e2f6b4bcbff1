namespace Telrevia.CRM.Plugins.Common.Enums
{
	/// <summary>
	/// Enumeration of the Message Name types.
	/// </summary>
	public enum MessageName
	{
		/// <summary>
		/// Denotes a RetrieveMultiple message.
		/// </summary>
		RetrieveMultiple = 0,

		/// <summary>
		/// Denotes a Retrieve message.
		/// </summary>
		Retrieve = 1,

		/// <summary>
		/// Denotes a QualifyLead message.
		/// </summary>
		QualifyLead = 2,

		/// <summary>
		/// Denotes a Create message.
		/// </summary>
		Create = 3,

		/// <summary>
		/// Denotes an Update message.
		/// </summary>
		Update = 4,

		/// <summary>
		/// Denotes a Delete message.
		/// </summary>
		Delete = 5,
	}
}
