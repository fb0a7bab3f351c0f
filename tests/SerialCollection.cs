using Xunit;

// Tests that touch the library's global state (pools, registries, Time.deltaTime) run one at a time.
[CollectionDefinition("Serial", DisableParallelization = true)]
public class SerialCollection
{
}
