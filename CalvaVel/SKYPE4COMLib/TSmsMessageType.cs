using System.Runtime.InteropServices;

namespace SKYPE4COMLib {
	/// <remarks>
	/// No online help available, please refere to the Skype official documentation. 
	/// </remarks>
	[Guid("48A2B076-BA6A-433B-8065-314987C89CC1")]
	public enum TSmsMessageType {
		/// <summary>
		/// Values are fixed by the COM interface; -1 marks an unknown type.
		/// </summary>
		smsMessageTypeUnknown = -1,
		smsMessageTypeIncoming = 0,
		smsMessageTypeOutgoing = 1,
		smsMessageTypeCCRequest = 2,
		smsMessageTypeCCSubmit = 3
	}
}
