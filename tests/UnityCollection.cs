using Xunit;

// Tests that touch Unity's static state (the player, scenes, input) run one at a time.
[CollectionDefinition("Unity", DisableParallelization = true)]
public class UnityCollection { }
