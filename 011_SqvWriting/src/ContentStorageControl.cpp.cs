/// <summary>
/// Abstract control base that adds a settable ChannelInfo to BaseControl's pointer handling.
/// </summary>
internal abstract class ChannelControl : BaseControl
{
	private ChannelInfo channel;

	internal unsafe ChannelControl(ArthurController* arthurController) : base(arthurController)
	{
	}

	internal ChannelInfo Channel
	{
		get
		{
			return channel;
		}
		set
		{
			channel = value;
		}
	}
}
