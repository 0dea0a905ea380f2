using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
	[Fact]
	public void Smoke()
	{
		Host.Start();
		Host.Play("5 ,");
		Assert.NotNull(GameObject.Find("Player [0]"));
	}
}
