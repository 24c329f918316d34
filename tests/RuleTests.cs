/*
 * Checks the level's gameplay rules through the Game helpers. Each test calls Load, which rebuilds
 * the shared static world and clears the log, so every Logged count covers only the frames since
 * that Load. The test then plays frames with held buttons, a cursor aim and a horizontal axis, and
 * asserts on body velocities, masses, HP, logged spawns and fields that Level.Field reads by name.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Game;

/// <summary>The rules that the features rest on, where a fault would hide.</summary>
public class RuleTests
{
	[Fact]
	public void Walking_away_from_the_cursor_is_held_to_the_backward_limit_and_air_control_is_weaker()
	{
		Load();
		// The cursor sits behind Alice while she walks right, so her speed stays under the 170 to
		// 260 she reaches walking toward it.
		Play(40, new Vector2(-100f, 0f), 1f);
		Assert.InRange(Body("Alice").velocity.x, 60f, 130f);
		Play(40, new Vector2(300f, 0f), 1f);
		Assert.InRange(Body("Alice").velocity.x, 170f, 260f);

		// In the air only the weaker air control pushes her.
		Load();
		// Three frames of Jump lift her off the ground before the axis is held.
		Play(3, new Vector2(100f, 0f), 0f, "Jump");
		Play(10, new Vector2(100f, 0f), 1f);
		Assert.True(Hero.transform.position.y > 30f);
		Assert.InRange(Body("Alice").velocity.x, 30f, 120f);
	}

	[Fact]
	public void Push_reaches_only_the_aim_sector_and_falls_off_with_distance()
	{
		Load();
		// With the aim straight up, the push charged for 60 frames must leave Crate1 outside its
		// sector.
		Play(60, new Vector2(0f, 100f), 0f, "GravityPush");
		Play(2, new Vector2(0f, 100f));
		Assert.Equal(0f, Body("Crate1").velocity.x);

		Play(60, At("Crate1"), 0f, "GravityPush");
		// Playing frames with no buttons lets the push go.
		Play(2);
		// Impulse over mass is charge / distance: the nearer crate gets the larger share.
		Assert.True(Body("Crate1").velocity.x > 1.3f * Body("Crate2").velocity.x);
		Assert.True(Body("Crate2").velocity.x > 100f);
	}

	[Fact]
	public void Pull_cools_down_after_a_release_and_anchors_only_above_the_gun()
	{
		Load();
		// A 25-frame pull is released for one frame, and a second pull within the cooldown must
		// not spawn again.
		Play(25, At("Crate1"), 0f, "GravityPull");
		Play(1);
		Play(10, At("Crate2"), 0f, "GravityPull");
		Assert.Equal(1, Logged("spawn PullFire"));
		Play(51);
		Play(2, At("Crate2"), 0f, "GravityPull");
		Assert.Equal(2, Logged("spawn PullFire"));

		// Beside the wall, within reach, the hit is level with the gun: Alice is drawn in, not anchored.
		Load();
		Body("Alice").position = new Vector2(485f, 20f);
		Play(5, new Vector2(40f, -2f), 0f, "GravityPull");
		Assert.Null(Hero.GetComponent<TargetJoint2D>());
		Assert.True(Body("Alice").velocity.x > 0f);
	}

	[Fact]
	public void Chronosphere_slows_a_body_once_and_restores_it_when_it_leaves()
	{
		Load();
		Play(2, At("Crate1"), 0f, "Chronosphere");
		Play(20);
		Assert.Equal(100f, Body("Crate1").mass);
		// Moving Crate1 out of the sphere must restore a mass and gravity scale of 1 and a drag of
		// 3.
		Body("Crate1").position = new Vector2(250f, 8f);
		Play(2);
		Assert.Equal((1f, 1f, 3f), (Body("Crate1").mass, Body("Crate1").gravityScale, Body("Crate1").drag));

		// A body destroyed inside the sphere is let go.
		Object.Destroy(GameObject.Find("Crate2"));
		Play(2);
		Assert.Equal(0, Logged("exception"));
	}

	[Fact]
	public void Regeneration_stops_at_max_HP()
	{
		Load();
		// One point of damage and 100 frames must leave HP at exactly 100, not above.
		Health("Alice").TakeDamage(1f);
		Play(100);
		Assert.Equal(100f, Hp("Alice"));
	}

	[Fact]
	public void Turret_wraps_its_waypoints_and_fires_bursts_of_6_or_7_from_each_gunpoint()
	{
		Load();
		var turret = GameObject.Find("Turret").GetComponent<LittleTurret>();
		var waypoints = new List<int> { 0 };
		// Records each change of wanderingInd, so 0, 1, 0 shows the index wrapping back.
		for (int frame = 0; frame < 400; ++frame)
		{
			Play(1);
			int index = Level.Field<int>(turret, "wanderingInd");
			if (index != waypoints[waypoints.Count - 1]) waypoints.Add(index);
		}
		Assert.Equal(new[] { 0, 1, 0 }, waypoints.GetRange(0, 3));

		Body("Alice").position = new Vector2(380f, 20f);
		Play(300);
		// 12 or 14 bullets means bursts of 6 or 7 from each of two gunpoints.
		Assert.Contains(Logged("spawn Bullet"), new[] { 12, 14 });
	}

	[Fact]
	public void Hands_keep_their_place_on_a_frame_event_that_is_not_x_y()
	{
		Load();
		Play(10);
		Vector2 before = HandsOffset;
		// The jump clip fires a frame event, which must leave the hands' offset unchanged.
		Play(3, null, 0f, "Jump");
		Assert.Equal(1, Logged("play jump"));
		Assert.Equal(0, Logged("exception"));
		Assert.Equal(before, HandsOffset);
	}
}
