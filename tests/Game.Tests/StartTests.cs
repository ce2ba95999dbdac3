/*
 * Checks that message listeners fire in registration order and are dropped by handler, and that a
 * fresh game opens on the Login window with its login buttons hidden.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void MessageListenersRunInOrderUntilRemoved()
    {
        var center = new UnsafeMsgCenter();
        string seen = "";
        funmsg a = d => seen += "a" + d;
        funmsg b = d => seen += "b" + d;
        center.Register("Msg_Test", a);
        center.Register("Msg_Test", b);
        center.Register("Msg_Test", a);
        center.RunListener("Msg_Test", 1);
        center.Remove("Msg_Test", a);
        center.RunListener("Msg_Test", 2);
        center.Remove("Msg_Test", b);
        center.RunListener("Msg_Test", 3);
        // Run 1 fires a, b, a; removing a drops both of its entries, so run 2 fires only b, and
        // run 3 fires nothing.
        Assert.Equal("a1b1a1b2", seen);
    }

    [Fact]
    public void TheGameStartsOnTheLoginWindow()
    {
        string output = GameRun.Play(GameRun.NewData(), "screen");
        Assert.StartsWith("windows: Login", output);
        // The login buttons show only when the login needs the player; at the start it runs by itself.
        Assert.DoesNotContain("button LoginWindow/BtnGuest", output);
    }
}
