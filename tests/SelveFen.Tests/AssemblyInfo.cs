using Xunit;

// The jobs' tests drive Windows Forms dialogs and a process-wide settings folder: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
