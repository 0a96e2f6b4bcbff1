namespace Telrevia.CRM.Plugins.Common.Enums
{
	/// <summary>
	/// Enumeration of the Message Stage types.
	/// </summary>
	public enum MessageStage
	{
		/// <summary>
		/// Execute business logic before the main operation of the event.
		/// </summary>
		Pre = 10,

		/// <summary>
		/// Execute additional business logic after the system's core
		/// system logic has executed.
		///  </summary>
		Post = 40,
	}
}
