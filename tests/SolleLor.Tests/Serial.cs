// Mono's registry emulation fails (NullReferenceException in GetSubKeyNames) when one test enumerates the uninstall
// entries while another deletes its own; the tests run one at a time (the printer-device tests already did, and take
// most of the time).
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
