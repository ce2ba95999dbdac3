/*
 * Checks UIManager's window stack with windows opened in-process: pushes made while a window still
 * loads, refused duplicates, pausing under a window on top, and popping back through
 * PopWindowUtil, PopWindow and the back key. Stack lists window names from the top down.
 */
using System.Linq;
using System.Reflection;
using Xunit;

public class UIManagerTests
{
    static string Stack() => string.Join(" ", new GameHost().Windows().Select(w => w.WindowName));

    /// <summary>
    /// Reads the private curState field by reflection, because the tests check each window's
    /// lifecycle state.
    /// </summary>
    static WindowState State(BaseWindow w) =>
        (WindowState)typeof(BaseWindow).GetField("curState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(w);

    [Fact]
    public void PushesWhileLoadingQueueAndDuplicatesAreRefused()
    {
        InProc.Fresh();
        InProc.UIRoot();
        UIManager ui = UIManager.Instance;
        ui.PushWindow(UIWindowName.About);
        ui.PushWindow(UIWindowName.Blank);
        ui.PushWindow(UIWindowName.Blank);
        ui.PushWindow(UIWindowName.Waiting);
        InProc.Until(() => ui.CurWindow == UIWindowName.Waiting);
        ui.PushWindow(UIWindowName.Waiting);
        // The condition never holds, so this lets the game run for the full limit and finish its
        // queued loads.
        InProc.Until(() => false, 30);
        // The second Blank and the second Waiting were refused, leaving three windows.
        Assert.Equal("Waiting Blank About", Stack());
        BaseWindow waiting = ui.GetTopWindow();
        InProc.Open<BaseWindow>(UIWindowName.TipsSingleButton);
        Assert.Equal(WindowState.Pause, State(waiting));
        ui.PopWindow();
        InProc.Until(() => false, 30);
        Assert.Equal("Waiting Blank About", Stack());
        // Popping the window opened over Waiting brings Waiting back from Pause to DidEnter.
        Assert.Equal(WindowState.DidEnter, State(waiting));
    }

    [Fact]
    public void PopWindowUtilAndBackPressCloseAsTheRulesSay()
    {
        InProc.Fresh();
        InProc.UIRoot();
        UIManager ui = UIManager.Instance;
        foreach (UIWindowName n in new[] { UIWindowName.About, UIWindowName.TipsSingleButton, UIWindowName.Blank, UIWindowName.Waiting })
            InProc.Open<BaseWindow>(n);
        InProc.Until(() => false, 30);
        ui.PopWindowUtil(UIWindowName.About);
        InProc.Until(() => false, 30);
        // From Waiting Blank TipsSingleButton About, the first call leaves TipsSingleButton About
        // and the second leaves About.
        Assert.Equal("TipsSingleButton About", Stack());
        ui.PopWindowUtil(UIWindowName.About);
        InProc.Until(() => false, 30);
        Assert.Equal("About", Stack());
        InProc.Open<BaseWindow>(UIWindowName.Waiting);
        InProc.Until(() => false, 30);
        ui.OnBackPress();
        InProc.Until(() => false, 30);
        Assert.Equal("Waiting About", Stack());
        ui.PopWindow();
        InProc.Until(() => false, 30);
        ui.OnBackPress();
        InProc.Until(() => false, 30);
        // The back key closed Waiting first and then the last window too, leaving the stack empty.
        Assert.Equal("", Stack());
    }
}
