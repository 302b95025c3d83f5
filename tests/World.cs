using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test starts on a fresh, empty world of the engine stand-in.
/// </summary>
public abstract class World
{
	protected World()
	{
		Host.Reset();
	}
}
