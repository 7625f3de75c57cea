// The host's part, done by hand: opens each dialog's manager through the stand-in (stubs/), puts the view
// models over it, uses them as a dialog would, prints what they show and closes them.
using System;
using System.IO;
using System.Linq;
using ManagedUI.Interop;
using NortaRen.ViewModels;

/// <summary>
/// Unsafe because each dialog's manager is a native pointer that the view models read and write in
/// place.
/// </summary>
unsafe class Program
{
    static void Main()
    {
        // Opens with projection 30.0 and cut depth 24.5. The projection fills both the operation
        // and the source projection, and HolderClearance starts at 1.0.
        ICheckHolderManager* manager = Module1.OpenCheckHolderManager("Pocket 1", 30.0, 24.5);
        // Disposing the view model at the end of the block comes after OK. The native manager
        // itself is never freed here.
        using (var checkHolder = new CheckHolderManagerViewModel(manager))
        {
            Console.WriteLine("Check Holder on " + checkHolder.OperationName.Value);
            Console.WriteLine("  operation tool projection " + checkHolder.OperationToolProjection.Value);
            Console.WriteLine("  resolution " + checkHolder.Resolution.Value + ", tolerance " + checkHolder.Tolerance.Value);
            Console.WriteLine("  holder clearance " + checkHolder.HolderClearance.Value + ", shank clearance " + checkHolder.ShankClearance.Value);
            Console.WriteLine("  show safe motion " + checkHolder.ShowSafeMotion.Value + ", show unsafe motion " + checkHolder.ShowUnsafeMotion.Value);

            // The enum commands take member names as strings. A name that is not a member throws
            // ArgumentException.
            checkHolder.EnumOperationActionCommand.Execute("ModifyExisting");
            checkHolder.EnumToolActionCommand.Execute("CreateNew");
            checkHolder.EnumHolderFromCommand.Execute("Library");
            Console.WriteLine("Sources: operation " + checkHolder.OperationAction + ", tool " + checkHolder.ToolAction + ", holder from " + checkHolder.HolderFrom);

            // Four decimals shown: the source text reads 25.1235.
            checkHolder.SourceToolProjection.Value = 25.123456;
            Console.WriteLine("Projection texts: source " + checkHolder.SourceToolProjectionText + ", result " + checkHolder.ResultToolProjectionText);

            // The result is CutDepth + HolderClearance = 24.5 + 1.0 = 25.5, so a source of
            // 25.123456 is reported not safe.
            checkHolder.PerformTestCommand.Execute(null);
            Console.WriteLine("Test: result " + checkHolder.ResultToolProjectionText + ": " + checkHolder.ResultMessage.Value);
            // Sets the result back to 0 and empties the message.
            checkHolder.ResetTestSetupCommand.Execute(null);
            Console.WriteLine("Reset: result " + checkHolder.ResultToolProjectionText + ", message \"" + checkHolder.ResultMessage.Value + "\"");

            Console.Write("Colours: safe " + checkHolder.SafeMotionColor.Value + ", unsafe " + checkHolder.UnsafeMotionColor.Value);
            // Each command moves its colour to the next palette number modulo 256: safe 10 → 11,
            // unsafe 12 → 13.
            checkHolder.SelectSafeMotionColorCommand.Execute(null);
            checkHolder.SelectUnsafeMotionColorCommand.Execute(null);
            Console.WriteLine(" -> safe " + checkHolder.SafeMotionColor.Value + ", unsafe " + checkHolder.UnsafeMotionColor.Value);

            string library = Path.GetTempFileName();
            File.WriteAllLines(library, new[] { "HSK63 shrink fit", "SK40 collet" });
            checkHolder.HolderLibraryName.Value = library;
            // The file is read at this call, so it can be deleted afterwards. AddHolder then
            // appends "Holder 3", named from the count plus one.
            checkHolder.SelectHolderLibraryCommand.Execute(null);
            checkHolder.AddHolderCommand.Execute(null);
            File.Delete(library);
            Console.WriteLine("Library holders: " + string.Join(", ", checkHolder.LibraryHolders.Select(holder => holder.Name.Value)));

            // 30.0 is at least 25.5, so this test reports safe.
            checkHolder.SourceToolProjection.Value = 30.0;
            checkHolder.PerformTestCommand.Execute(null);
            // Apply copies the result (25.5), not the source, into the operation tool projection,
            // so 25.5 is printed.
            checkHolder.ApplyCommand.Execute(null);
            Console.WriteLine("After Apply: operation tool projection " + checkHolder.OperationToolProjection.Value);
            checkHolder.HelpCommand.Execute(null);
            // OK applies again and closes with ClosedByOK; help requests is 1.
            checkHolder.OKCommand.Execute(null);
            Console.WriteLine("Dialog: " + manager->State + ", help requests " + manager->HelpRequests);
        }

        // Two tools: T1 at 40.0 and T7 at 55.5.
        ICheckToolReachManager* toolReach = Module1.OpenCheckToolReachManager((1, 40.0), (7, 55.5));
        // The tool handle wraps the tools present now, and the using order disposes it before the
        // dialog.
        using (var dialog = new CheckToolReachDialogViewModel(toolReach))
        using (var tools = new ToolReferenceCollectionHandle((ToolCollection*)toolReach->Tools))
        {
            PrintTools("Tools", tools);
            // Index 1 is T7; the write goes into the native tool, so the next print shows 60.25.
            tools[1].Projection.Value = 60.25;
            PrintTools("Tools after the edit", tools);
            dialog.OKCommand.Execute(null);
            // OK sets ToolsApplied to true before closing.
            Console.WriteLine("Check Tool Reach dialog: " + toolReach->State + ", tools applied " + toolReach->ToolsApplied);
        }
    }

    static void PrintTools(string title, ToolReferenceCollectionHandle tools)
    {
        // Reads each tool's live native values every time it is called.
        Console.WriteLine(title + ": " + string.Join(", ", tools.Select(tool => "T" + tool.Number.Value + " projection " + tool.Projection.Value)));
    }
}
