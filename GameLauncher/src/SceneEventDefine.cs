/*
 * Two scene-switch messages without data, each posted through UniEvent by its static
 * SendEventMessage; listeners tell them apart only by type.
 */
using UniFramework.Event;

public class SceneEventDefine
{
	/// <summary>
	/// 切换到主页场景
	/// </summary>
	public class ChangeToHomeScene : IEventMessage
	{
		public static void SendEventMessage()
		{
			UniEvent.SendMessage(new ChangeToHomeScene());
		}
	}

	/// <summary>
	/// 切换到战斗场景
	/// </summary>
	public class ChangeToBattleScene : IEventMessage
	{
		public static void SendEventMessage()
		{
			UniEvent.SendMessage(new ChangeToBattleScene());
		}
	}
}
