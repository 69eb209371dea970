using Xunit;

// WinForms under Mono keeps one message loop: the tests, which open forms and dialogs, run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
