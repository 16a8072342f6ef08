public class MsgFacade {
	/// <summary>
	/// The message ids that MsgMediator receivers handle.
	/// </summary>
	public enum MsgType {
	}
}
