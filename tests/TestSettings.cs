// The host-program stand-in is found by process name and its inbox is a process-wide setting, so
// tests that start or read them must not run side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
