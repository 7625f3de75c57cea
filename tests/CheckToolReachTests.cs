/*
 * Tests view models wrapped around unmanaged check-tool-reach managers opened by Module1. They
 * check that dialog commands change the manager's state and that tool numbers and projections pass
 * both ways between view models and native tool references. Each test ends by disposing and
 * asserting the native proxies hold no observers.
 */
using System.Collections.Generic;
using System.Linq;
using ManagedUI.Interop;
using NortaRen.ViewModels;
using Xunit;

public unsafe class CheckToolReachTests
{
    [Fact]
    public void DialogButtonsReachTheManagerAndDisposeReleasesThem()
    {
        ICheckToolReachManager* manager = Module1.OpenCheckToolReachManager((1, 40.0));
        // A second manager lets Cancel be checked apart from the dialog already closed by OK.
        ICheckToolReachManager* cancelled = Module1.OpenCheckToolReachManager((1, 40.0));
        var dialog = new CheckToolReachDialogViewModel(manager);
        dialog.ApplyCommand.Execute(null);
        Assert.True(manager->ToolsApplied);
        dialog.HelpCommand.Execute(null);
        Assert.Equal(1, manager->HelpRequests);
        dialog.OKCommand.Execute(null);
        Assert.Equal(DialogState.ClosedByOK, manager->State);
        using (var other = new CheckToolReachDialogViewModel(cancelled))
            other.CancelCommand.Execute(null);
        Assert.Equal(DialogState.ClosedByCancel, cancelled->State);
        Assert.False(cancelled->ToolsApplied);

        // Recording starts after the commands ran, so the expected names are only what Dispose
        // itself raises, in that order.
        List<string> changes = CheckHolderTests.Record(dialog);
        dialog.Dispose();
        Assert.Equal(new[] { "OKCommand", "ApplyCommand", "CancelCommand", "HelpCommand" }, changes);
        changes.Clear();
        // An announcement after disposal, then a second Dispose, must raise nothing.
        manager->Proxy.Announce("State");
        dialog.Dispose();
        Assert.Empty(changes);
        Assert.Null(dialog.OKCommand);
        Assert.True(manager->Proxy.Observers == null);
    }

    [Fact]
    public void ToolCollectionListsEachToolsNumberAndProjection()
    {
        ICheckToolReachManager* manager = Module1.OpenCheckToolReachManager((1, 40.0), (7, 55.5));
        var tools = new ToolReferenceCollectionHandle((ToolCollection*)manager->Tools);
        Assert.Equal(new[] { 1, 7 }, tools.Select(tool => tool.Number.Value));
        Assert.Equal(new[] { 40.0, 55.5 }, tools.Select(tool => tool.Projection.Value));

        // Items[1] is the tool opened as (7, 55.5).
        var second = (IToolReference*)manager->Tools->List.Items[1];
        List<string> changes = CheckHolderTests.Record(tools[1].Projection);
        // Projection is written from the view model and Number from the native side, so only the
        // projection's Value change is recorded.
        tools[1].Projection.Value = 60.25;
        second->Number = 8;
        second->Proxy.Announce("Number");
        Assert.Equal(60.25, second->Projection);
        Assert.Equal(8, tools[1].Number.Value);
        Assert.Equal(new[] { "Value" }, changes);

        ToolReferenceViewModel first = tools[0];
        tools.Dispose();
        // Disposing the collection also clears properties of view models already taken from it.
        Assert.Null(first.Number);
        Assert.True(second->Proxy.Observers == null);
    }
}
