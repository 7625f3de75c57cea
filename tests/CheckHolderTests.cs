/*
 * xUnit tests that drive CheckHolderManagerViewModel over a native Check Holder manager. They
 * check that the view model shows the manager's fields, that edits land in the native struct, and
 * which PropertyChanged and CollectionChanged notifications are raised. Each test opens its own
 * manager with projection 30.0 and cut depth 24.5, so a test run gives 24.5 + 1.0 clearance =
 * 25.5. Record subscribes only from the moment it is called, so each test calls it just before the
 * steps whose events it counts. The managers are never freed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using NortaRen;
using NortaRen.ViewModels;
using Xunit;
using static NortaRen.ViewModels.CheckHolderManagerViewModel;

public unsafe class CheckHolderTests
{
    /// <summary>
    /// With HolderClearance at 1.0, these values make every PerformTest result 25.5.
    /// </summary>
    private static ICheckHolderManager* Open()
    {
        return Module1.OpenCheckHolderManager("Pocket 1", 30.0, 24.5);
    }

    /// <summary>
    /// Returns the live list, which keeps growing for as long as source raises events; there is no
    /// unsubscribe.
    /// </summary>
    internal static List<string> Record(INotifyPropertyChanged source)
    {
        var names = new List<string>();
        source.PropertyChanged += (sender, e) => names.Add(e.PropertyName);
        return names;
    }

    [Fact]
    public void OpeningShowsTheManagersValuesAndEditsWriteThrough()
    {
        ICheckHolderManager* manager = Open();
        using (var viewModel = new CheckHolderManagerViewModel(manager))
        {
            Assert.Equal("Pocket 1", viewModel.OperationName.Value);
            Assert.Equal(30.0, viewModel.OperationToolProjection.Value);
            Assert.Equal(30.0, viewModel.SourceToolProjection.Value);
            Assert.Equal(0.0, viewModel.ResultToolProjection.Value);
            // The message and library name start as null native pointers and read as "".
            Assert.Equal("", viewModel.ResultMessage.Value);
            Assert.Equal("", viewModel.HolderLibraryName.Value);
            Assert.Equal(new[] { manager->Resolution, manager->Tolerance, manager->HolderClearance, manager->ShankClearance },
                new[] { viewModel.Resolution.Value, viewModel.Tolerance.Value, viewModel.HolderClearance.Value, viewModel.ShankClearance.Value });
            Assert.True(viewModel.ShowSafeMotion.Value && viewModel.ShowUnsafeMotion.Value);
            Assert.Equal(manager->SafeMotionColor, viewModel.SafeMotionColor.Value);
            Assert.Equal(manager->UnsafeMotionColor, viewModel.UnsafeMotionColor.Value);

            // Recording starts after the reads, so only the four writes below count.
            List<string> changes = Record(viewModel);
            viewModel.Tolerance.Value = 0.002;
            viewModel.HolderLibraryName.Value = "holders.txt";
            viewModel.ShowUnsafeMotion.Value = false;
            viewModel.UnsafeMotionColor.Value = 200;

            Assert.Equal(0.002, manager->Tolerance);
            Assert.Equal("holders.txt", new string(manager->HolderLibraryName));
            Assert.False(manager->ShowUnsafeMotion);
            Assert.Equal(200, manager->UnsafeMotionColor);
            // Each write yields exactly one event, named after its property, in the order the
            // writes were made.
            Assert.Equal(new[] { "Tolerance", "HolderLibraryName", "ShowUnsafeMotion", "UnsafeMotionColor" }, changes);
        }
    }

    [Fact]
    public void EnumCommandsChooseTheSources()
    {
        ICheckHolderManager* manager = Open();
        using (var viewModel = new CheckHolderManagerViewModel(manager))
        {
            List<string> changes = Record(viewModel);
            viewModel.EnumOperationActionCommand.Execute("ModifyExisting");
            viewModel.EnumToolActionCommand.Execute("ModifyExisting");
            viewModel.EnumHolderFromCommand.Execute("Library");

            Assert.Equal(OperationSource.ModifyExisting, viewModel.OperationAction);
            Assert.Equal(ToolSource.ModifyExisting, viewModel.ToolAction);
            Assert.Equal(HolderSource.Library, viewModel.HolderFrom);
            // The manager stores the chosen source as the enum's int.
            Assert.Equal((int)HolderSource.Library, manager->HolderFrom);
            Assert.Equal(new[] { "OperationAction", "ToolAction", "HolderFrom" }, changes);
        }
    }

    [Fact]
    public void UnknownSourceNameThrowsAndChangesNothing()
    {
        ICheckHolderManager* manager = Open();
        using (var viewModel = new CheckHolderManagerViewModel(manager))
        {
            List<string> changes = Record(viewModel);
            // "Borrowed" is not a ToolSource name. ToolAction must keep its opening value, and no
            // event may be raised.
            Assert.Throws<ArgumentException>(() => viewModel.EnumToolActionCommand.Execute("Borrowed"));
            Assert.Equal(ToolSource.CreateNew, viewModel.ToolAction);
            Assert.Empty(changes);
        }
    }

    [Fact]
    public void ProjectionTextsFollowTheValuesFromEitherSide()
    {
        ICheckHolderManager* manager = Open();
        using (var viewModel = new CheckHolderManagerViewModel(manager))
        {
            List<string> changes = Record(viewModel);
            // The source changes through the view model; the result is written natively and
            // announced by hand, so both paths are covered.
            viewModel.SourceToolProjection.Value = 25.123456;
            manager->ResultToolProjection = 12.0;
            manager->Proxy.Announce("ResultToolProjection");

            // 25.123456 rounded to four decimals gives 25.1235.
            Assert.Equal("25.1235", viewModel.SourceToolProjectionText);
            Assert.Equal("12.0", viewModel.ResultToolProjectionText);
            Assert.Contains("SourceToolProjectionText", changes);
            Assert.Contains("ResultToolProjectionText", changes);
        }
    }

    [Fact]
    public void PerformTestShowsTheResultAndResetClearsIt()
    {
        ICheckHolderManager* manager = Open();
        using (var viewModel = new CheckHolderManagerViewModel(manager))
        {
            List<string> changes = Record(viewModel);
            // 24.5 + 1.0 = 25.5, and the source 30.0 is at least that, so the message says "is
            // safe".
            viewModel.PerformTestCommand.Execute(null);

            Assert.Equal(25.5, viewModel.ResultToolProjection.Value);
            Assert.Equal("25.5", viewModel.ResultToolProjectionText);
            Assert.Contains("is safe", viewModel.ResultMessage.Value);
            Assert.Contains("ResultToolProjectionText", changes);
            Assert.Contains("ResultMessage", changes);

            viewModel.SourceToolProjection.Value = 20.0;
            // 20.0 is below 25.5, so the message turns to "is not safe".
            viewModel.PerformTestCommand.Execute(null);
            Assert.Contains("is not safe", viewModel.ResultMessage.Value);

            viewModel.ResetTestSetupCommand.Execute(null);
            Assert.Equal(0.0, viewModel.ResultToolProjection.Value);
            Assert.Equal("", viewModel.ResultMessage.Value);
        }
    }

    [Fact]
    public void SelectingAHolderLibraryListsItsHoldersAndAddHolderAppendsOne()
    {
        string library = Path.GetTempFileName();
        // The blank line is skipped, so two holders load, and AddHolder then names the third
        // "Holder 3" from the count plus one.
        File.WriteAllLines(library, new[] { "HSK63 shrink fit", "", "SK40 collet" });
        ICheckHolderManager* manager = Open();
        using (var viewModel = new CheckHolderManagerViewModel(manager))
        {
            var actions = new List<NotifyCollectionChangedAction>();
            ((INotifyCollectionChanged)viewModel.LibraryHolders).CollectionChanged += (sender, e) => actions.Add(e.Action);
            viewModel.HolderLibraryName.Value = library;
            viewModel.SelectHolderLibraryCommand.Execute(null);
            viewModel.AddHolderCommand.Execute(null);

            Assert.Equal(new[] { "HSK63 shrink fit", "SK40 collet", "Holder 3" }, viewModel.LibraryHolders.Select(holder => holder.Name.Value));
            Assert.Equal(3, actions.Count(action => action == NotifyCollectionChangedAction.Add));

            HolderReferenceViewModel replaced = viewModel.LibraryHolders[0];
            // Reselecting removes all three holders one by one from the end, then adds the two
            // from the file again.
            viewModel.SelectHolderLibraryCommand.Execute(null);
            Assert.Equal(new[] { "HSK63 shrink fit", "SK40 collet" }, viewModel.LibraryHolders.Select(holder => holder.Name.Value));
            Assert.Equal(3, actions.Count(action => action == NotifyCollectionChangedAction.Remove));
            // The removed holder's view model is expected to be disposed, with its Name set to
            // null.
            Assert.Null(replaced.Name);
        }
        File.Delete(library);
    }

    [Fact]
    public void AnUnreadableHolderLibraryLeavesTheLibraryAndSaysSo()
    {
        ICheckHolderManager* manager = Open();
        using (var viewModel = new CheckHolderManagerViewModel(manager))
        {
            // Gives the list one holder, "Holder 1", before the handler is attached.
            viewModel.AddHolderCommand.Execute(null);
            int changes = 0;
            ((INotifyCollectionChanged)viewModel.LibraryHolders).CollectionChanged += (sender, e) => changes++;
            viewModel.HolderLibraryName.Value = Path.Combine(Path.GetTempPath(), "no such library.txt");
            // A missing file returns before the list is touched, so no collection change is
            // raised; only the message names the path.
            viewModel.SelectHolderLibraryCommand.Execute(null);

            Assert.Equal(new[] { "Holder 1" }, viewModel.LibraryHolders.Select(holder => holder.Name.Value));
            Assert.Equal(0, changes);
            Assert.Contains("no such library.txt", viewModel.ResultMessage.Value);
        }
    }

    [Fact]
    public void MotionColourCommandsTakeTheHostsNextColour()
    {
        ICheckHolderManager* manager = Open();
        using (var viewModel = new CheckHolderManagerViewModel(manager))
        {
            // Initial colours are 10 and 12.
            int safe = viewModel.SafeMotionColor.Value, unsafeColour = viewModel.UnsafeMotionColor.Value;
            // Records on the colour property itself. Its event is named "Value", and the unsafe
            // colour's announcement is filtered out by name, so exactly one event is expected.
            List<string> changes = Record(viewModel.SafeMotionColor);
            viewModel.SelectSafeMotionColorCommand.Execute(null);
            viewModel.SelectUnsafeMotionColorCommand.Execute(null);

            Assert.Equal(safe + 1, viewModel.SafeMotionColor.Value);
            Assert.Equal(unsafeColour + 1, viewModel.UnsafeMotionColor.Value);
            Assert.Equal(new[] { "Value" }, changes);
        }
    }

    [Fact]
    public void DialogButtonsApplyCloseAndAskForHelp()
    {
        // Two managers, so OK and Cancel each close a dialog of their own.
        ICheckHolderManager* applied = Open(), cancelled = Open();
        using (var viewModel = new CheckHolderManagerViewModel(applied))
        using (var other = new CheckHolderManagerViewModel(cancelled))
        {
            viewModel.PerformTestCommand.Execute(null);
            // Apply copies the result 25.5 into the operation projection but leaves the dialog
            // open.
            viewModel.ApplyCommand.Execute(null);
            Assert.Equal(25.5, viewModel.OperationToolProjection.Value);
            Assert.Equal(DialogState.Open, applied->State);
            viewModel.HelpCommand.Execute(null);
            Assert.Equal(1, applied->HelpRequests);
            viewModel.OKCommand.Execute(null);
            Assert.Equal(DialogState.ClosedByOK, applied->State);

            other.PerformTestCommand.Execute(null);
            // Cancel does not apply, so the tested result never reaches the operation projection,
            // which stays at 30.0.
            other.CancelCommand.Execute(null);
            Assert.Equal(DialogState.ClosedByCancel, cancelled->State);
            Assert.Equal(30.0, other.OperationToolProjection.Value);
        }
    }

    [Fact]
    public void DisposeDestroysEachPropertyOnceAndDisconnectsEverything()
    {
        ICheckHolderManager* manager = Open();
        var viewModel = new CheckHolderManagerViewModel(manager);
        // One holder, so the disposal must also disconnect an item's observer.
        viewModel.AddHolderCommand.Execute(null);
        HolderReferenceViewModel holder = viewModel.LibraryHolders[0];
        // Kept before disposal, because the view model's properties are expected to become null.
        var holders = viewModel.LibraryHolders;
        EditableDoubleViewModel projection = viewModel.SourceToolProjection;
        List<string> changes = Record(viewModel), projectionChanges = Record(projection);
        int collectionChanges = 0;
        ((INotifyCollectionChanged)holders).CollectionChanged += (sender, e) => collectionChanges++;

        // Dispose is expected to raise PropertyChanged once for each of the 28 names. Sorting both
        // lists checks for missing or repeated names but not for their order.
        viewModel.Dispose();
        string[] destroyed =
        {
            "OperationToolProjection", "HolderLibraryName", "ShowSafeMotion", "ShowUnsafeMotion", "Resolution", "Tolerance",
            "HolderClearance", "ShankClearance", "OperationName", "SourceToolProjection", "ResultMessage", "ResultToolProjection",
            "SafeMotionColor", "UnsafeMotionColor", "LibraryHolders", "SelectHolderLibraryCommand", "AddHolderCommand",
            "PerformTestCommand", "ResetTestSetupCommand", "SelectSafeMotionColorCommand", "SelectUnsafeMotionColorCommand",
            "EnumOperationActionCommand", "EnumToolActionCommand", "EnumHolderFromCommand",
            "OKCommand", "ApplyCommand", "CancelCommand", "HelpCommand",
        };
        Assert.Equal(destroyed.OrderBy(name => name), changes.OrderBy(name => name));
        Assert.Null(viewModel.SourceToolProjection);
        Assert.Null(viewModel.PerformTestCommand);
        Assert.Null(holder.Name);

        changes.Clear();
        // Native changes after disposal: a property announcement and a collection add must reach
        // no handler.
        manager->SourceToolProjection = 1.0;
        manager->Proxy.Announce("SourceToolProjection");
        manager->AddHolder();
        // A second Dispose must raise nothing.
        viewModel.Dispose();
        Assert.Empty(changes);
        Assert.Empty(projectionChanges);
        Assert.Equal(0, collectionChanges);
        // The model, the holder list and the first holder must all be left with no observers.
        Assert.True(manager->Proxy.Observers == null);
        Assert.True(manager->LibraryHolders->List.Observers == null);
        Assert.True(manager->LibraryHolders->List.Items[0]->Observers == null);
    }
}
