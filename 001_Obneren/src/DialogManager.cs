/// <summary>
/// The first entry is 0, so the default mode suppresses a dialog while another is showing.
/// </summary>
public enum DialogShow
{
    DONT_SHOW_IF_OTHERS_SHOWING, //如果有其他弹窗显示 不显示
    REPLACE_CURRENT, //替换当前显示的弹窗
    STACK, //加入弹窗队列
    SHOW_PREVIOUS, //显示上一个弹窗
    OVER_CURRENT //Basic类型  覆盖当前显示的弹窗
}

public enum DialogType
{
    PromoteQuit,
    PromotePopup,
    QuitGame,
    Pause,
    Settings,
    YesNo,
    Ok,
    Shop,
    Continue,
    InviteFriends
}
