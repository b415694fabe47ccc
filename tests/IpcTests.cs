/*
 * Drives MathIpcClient from another package's context against the keyboard's service and checks
 * the names it adds on the keyboard's last page. Dispose clears the added names and unbinds, so
 * each test starts with only the basic names and no binding.
 */
using System;
using System.Linq;
using Math_Keyboard.Public;
using Xunit;

/// <summary>Another app adds key names through MathIpcClient; the keyboard shows them after the basic names.</summary>
public class IpcTests : PhoneTest, IDisposable
{
    readonly MathIpcClient client = new(Phone.ContextOf("com.example.calc"));

    public void Dispose()
    {
        client.Send("ClearExtendedKeynames");
        client.Unbind();
    }

    static string[] LastPage()
    {
        Phone.OpenField("com.example.notes");
        // Four page-downs reach the last page, which holds the end of the basic names followed by
        // any added ones.
        Tap("▼", "▼", "▼", "▼");
        return Names;
    }

    [Fact]
    public void BindStartsTheServiceByItsName()
    {
        Assert.True(client.Bind());
        Assert.Equal("MathIpcService", Assert.Single(Phone.Bindings).Value.GetType().Name);
    }

    [Fact]
    public void GetVersionRepliesWithTheManifestsVersion()
    {
        client.Bind();
        string[] reply = null;
        client.Send("GetVersion", null, payload => reply = payload);
        Assert.Equal(new[] { "1.0", "1" }, reply);
    }

    [Fact]
    public void AddedNamesFollowTheBasicOnesUntilClearedOrReplaced()
    {
        client.Bind();
        client.Send("AddKeyNames", new[] { "old", "old(" });
        // The new texts replace "old" entirely; the unpaired "odd" is dropped, while "‴" is kept
        // even though its text is empty.
        client.Send("AddKeyTexts", new[] { "sinh", "sinh(", "‴", "", "odd" });
        // The pair with a null label is dropped and "cosh" is appended after the existing names.
        client.Send("AddKeyNames", new[] { "cosh", "cosh(", null, "none" });
        Assert.Equal(Keyname.BasicKeynames.Skip(33).Select(key => key.Label).Concat(new[] { "sinh", "‴", "cosh" }), LastPage());
        Tap("sinh", "⧋", ")");
        Assert.Equal("sinh()", Phone.Field.Text);

        client.Send("ClearExtendedKeynames");
        // After clearing, the last page ends with the last basic name again.
        Assert.Equal("𝘻₁ǁ𝘻₂…", LastPage().Last());
    }

    [Fact]
    public void UnbindSendAndUnknownCommandsBeforeAndAfterConnecting()
    {
        client.Unbind();
        // Before Bind the reply callback is never run, but an unknown command still throws.
        client.Send("GetVersion", null, _ => throw new InvalidOperationException());
        Assert.Throws<ArgumentException>(() => client.Send("Reset"));

        client.Bind();
        client.Unbind();
        Assert.Empty(Phone.Bindings);
    }
}
