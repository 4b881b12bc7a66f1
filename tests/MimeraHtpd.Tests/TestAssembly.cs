// The configuration repositories cache without locks and Windows Forms wants one thread: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
