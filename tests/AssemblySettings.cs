using Xunit;

// WinForms under Mono keeps one UI state per process: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
