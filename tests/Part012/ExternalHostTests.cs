/*
 * Covers three parts of the external host. An offscreen clipboard relays reads, writes and clears
 * to the IDE side of a WindowManagementModel. The AvaloniaScheduler is checked for how it handles
 * ended lifetimes and failing actions. RiderActionBuilder is checked for its argument checks and
 * for how Build keeps a snapshot.
 */
using System;
using System.Threading;
using JetBrains.AvaloniaExternal.Host;
using JetBrains.Lifetimes;
using JetBrains.Rd.Impl;
using JetBrains.Rider.Model;
using Xunit;

namespace Tests.Part012
{
  public class ExternalHostTests
  {
    [Fact]
    public void ClipboardIsRelayedThroughTheIdeModel()
    {
      using var definition = Lifetime.Define();
      var (app, ide) = Protocol.CreatePair(definition.Lifetime);
      var appModel = new WindowManagementModel();
      // Both sides bind under the same name so the two model instances pair up across the protocol
      // pair.
      appModel.BindProtocolModel(app, "WindowManagementModel", definition.Lifetime);
      var ideModel = new WindowManagementModel();
      ideModel.BindProtocolModel(ide, "WindowManagementModel", definition.Lifetime);
      var ideClipboard = "from the IDE";
      ideModel.PasteFromClipboard.Set(_ => ideClipboard);
      ideModel.CopyToClipboard.Advise(definition.Lifetime, text => ideClipboard = text);
      var clipboard = new OffscreenClipboard(appModel);

      Assert.Equal("from the IDE", clipboard.GetTextAsync().Result);
      clipboard.SetTextAsync("copied").Wait();
      Assert.Equal("copied", ideClipboard);
      clipboard.ClearAsync().Wait();
      // Clearing reaches the IDE as a copy of the empty string.
      Assert.Equal("", ideClipboard);
    }

    [Fact]
    public void SchedulerDropsWhatIsQueuedAfterItsLifetimeEnded()
    {
      var definition = Lifetime.Define();
      var scheduler = new AvaloniaScheduler(definition.Lifetime, "ui");
      definition.Terminate();
      // Passes if Queue neither runs nor rethrows the throwing action once the lifetime has
      // terminated.
      scheduler.Queue(() => throw new InvalidOperationException("ran after the end"));
    }

    [Fact]
    public void SchedulerRunsWhatIsQueuedAfterAnActionThatThrew()
    {
      using var definition = Lifetime.Define();
      var scheduler = new AvaloniaScheduler(definition.Lifetime, "ui");
      var ran = new ManualResetEventSlim();
      // The first action's exception must not stop the queue; the wait gives up after ten seconds
      // if the second action never runs.
      scheduler.Queue(() => throw new InvalidOperationException("a failed action"));
      scheduler.Queue(ran.Set);
      Assert.True(ran.Wait(TimeSpan.FromSeconds(10)));
    }

    [Fact]
    public void ActionMessagesRejectBlankIdsAndKeepWhatWasBuilt()
    {
      Assert.Throws<ArgumentNullException>(() => RiderActionBuilder.Create(" "));
      Assert.Throws<ArgumentNullException>(() => RiderActionBuilder.CreateForAction("Open").WithIntValue("", 1));
      var step = RiderActionBuilder.CreateForAction("Open").WithIntValue("line", 3);
      var message = step.Build();
      // Adding to the builder after Build must not alter the message already built, so
      // StringValues stays empty.
      step.WithStringValue("file", "a.cs");
      Assert.Equal(new IntContextVal("line", 3), message.IntValues[0]);
      Assert.Empty(message.StringValues);
    }
  }
}
