using UnityEngine;
using Xunit;

public class J16_MovementTests : GameTest
{
	[Fact]
	public void J16_Movement_HeroRunsOnTheGround()
	{
		var hero = HeroScene.Build(new Vector3(0f, 1.1f, 0f));
		Host.Run(1f);
		Assert.True(hero.transform.position.x > 2f);
		Assert.InRange(hero.transform.position.y, 0.9f, 1.2f);
	}
}
