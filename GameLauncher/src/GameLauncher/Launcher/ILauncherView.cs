using static Protocols.NetworkProtocolData;

namespace GameLauncher.Launcher;

/// <summary>
/// The window as GameLogic sees it: status line, progress, server list and the controls' state.
/// </summary>
public interface ILauncherView
{
    void setStateText(string text);
    void enableUICtrl(bool enable);
    void closeSelf();
    void ShowMessageBox(string showText, Action cb);
    void setChannelText(string channelText);
    void updateServerList(List<ServerItemData> servers, bool initFlag, long serverId);

    /// <summary>Sets nSelectIdx to the selected server's Id; false when none is selected.</summary>
    bool checkSelectIndex(ref long nSelectIdx);
    void setProgress(float fProgress);
}
