/*
 * Xunit tests that each rebuild the level with Load from the statically imported Game, drive it
 * with Play, then check positions, velocities, joints, clip names, HP, draws and counts of
 * Host.Log lines through Logged. Play takes a frame count and, optionally, a cursor offset from
 * Alice, an axis value and a button held through those frames. The cursor-light test confirms the
 * offset reading: the light lands 100 right of and 40 above her.
 */
using UnityEngine;
using Xunit;
using static Game;

/// <summary>One test for each feature of the game, through the level that the example builds.</summary>
public class FeatureTests
{
	static readonly Vector2 right = new Vector2(100f, 0f), left = new Vector2(-100f, 0f);

	[Fact]
	public void Walk_moves_Alice_by_the_axis_and_she_faces_the_cursor()
	{
		Load();
		Play(20, right, 1f);
		// From her spawn at x 0 she must pass x 20 and run faster than 150 units/s after 20
		// frames.
		Assert.True(Hero.transform.position.x > 20f && Body("Alice").velocity.x > 150f);
		Assert.Equal(1f, Hero.transform.localScale.x);
		Play(1, left);
		Assert.Equal(-1f, Hero.transform.localScale.x);
	}

	[Fact]
	public void Jump_lifts_Alice_holding_it_boosts_and_she_lands_again()
	{
		Load();
		Play(1, right, 0f, "Jump");
		Play(9, right);
		float tapped = Body("Alice").velocity.y;
		// The first run taps Jump for one frame and reads the vertical speed ten frames in;
		// holding it all ten frames must beat that by over 100.
		Load();
		Play(10, right, 0f, "Jump");
		Assert.True(Hero.transform.position.y > 40f && Body("Alice").velocity.y > tapped + 100f);
		Play(100, right);
		// A hundred frames later she is back on the floor at y 20, compared to one decimal place.
		Assert.Equal(20f, Hero.transform.position.y, 1);
	}

	[Fact]
	public void Clips_follow_Alices_state()
	{
		Load();
		Assert.Equal("Idle", Clip);
		Play(10, right, 1f);
		Assert.Equal("Run", Clip);
		// The run clip plays faster with speed: 12 fps at 100 units/s, about 24 at 200.
		Assert.InRange(Hero.GetComponent<tk2dSpriteAnimator>().ClipFps, 18f, 30f);
		// A positive axis with the cursor on the left gives Backpedal; a jump, flight and landing
		// follow, and by the last check Land may already have given way to Idle.
		Play(60, left, 1f);
		Assert.Equal("Backpedal", Clip);
		Play(3, left, 0f, "Jump");
		Assert.Equal("Jump", Clip);
		Play(30, left);
		Assert.Equal("Fly", Clip);
		Play(40, left);
		Assert.True(Clip == "Land" || Clip == "Idle");
	}

	[Fact]
	public void Frame_events_play_step_jump_and_land_sounds()
	{
		Load();
		Play(20, right, 1f);
		Assert.True(Logged("play step") >= 2);
		Play(10, right, 0f, "Jump");
		Assert.Equal(1, Logged("play jump on Alice"));
		Play(100, right);
		Assert.Equal(1, Logged("play land on Alice"));
	}

	[Fact]
	public void Hands_turn_to_the_cursor_and_take_the_frames_offsets()
	{
		Load();
		Play(2, new Vector2(100f, 100f));
		var hands = Hero.GetComponentInChildren<AliceHandsOnGun>();
		// The cursor at (100, 100) from Alice lies at 45 degrees; the range leaves room for the
		// hands sitting off her origin.
		Assert.InRange(hands.GetHandsAngle(), 40f, 50f);
		Play(10, right, 1f);
		Assert.Equal(1f, HandsOffset.x);

		// On the left the mirrored gun points up-left too.
		Play(2, new Vector2(-100f, 100f));
		Assert.True(Muzzle.position.y > Hero.transform.Find("Hands").position.y + 5f);
	}

	[Fact]
	public void Push_charges_then_throws_the_crate_and_recoils_Alice()
	{
		Load();
		Play(60, At("Crate1"), 0f, "GravityPush");
		Assert.Equal(1, Logged("spawn PushFullyCharged"));
		Play(2);
		Assert.True(Body("Crate1").velocity.x > 100f);
		Assert.True(Body("Alice").velocity.x < 0f);
		Assert.Equal(1, Logged("spawn RippleWave"));
		Assert.Equal(1, Logged("play push-fire-charged"));
		Play(30);
		Assert.Equal(1, Logged("destroy RippleWave"));
	}

	[Fact]
	public void Pull_draws_the_crate_in_and_Alice_toward_it()
	{
		Load();
		Play(5, At("Crate1"), 0f, "GravityPull");
		Assert.True(Body("Crate1").velocity.x < -50f);
		Assert.True(Body("Alice").velocity.x > 0f);
	}

	[Fact]
	public void Hold_catches_a_light_crate_and_gives_its_values_back_on_release()
	{
		Load();
		Play(25, At("Crate1"), 0f, "GravityPull");
		var joint = Hero.GetComponent<SpringJoint2D>();
		Assert.Equal("Crate1", joint.connectedBody.name);
		// While caught, the crate weighs 5 and ignores gravity; one frame without the button drops
		// the joint and restores mass 1, gravity scale 1 and drag 3.
		Assert.Equal(5f, Body("Crate1").mass);
		Assert.Equal(0f, Body("Crate1").gravityScale);
		Play(1);
		Assert.Null(Hero.GetComponent<SpringJoint2D>());
		Assert.Equal((1f, 1f, 3f), (Body("Crate1").mass, Body("Crate1").gravityScale, Body("Crate1").drag));
	}

	[Fact]
	public void Pulling_at_the_ledge_above_anchors_Alice_until_release()
	{
		Load();
		// The two placements aim 20 units beside and 40 above her, at world points (-170, 60) and
		// then (-230, 60).
		Body("Alice").position = new Vector2(-190f, 20f);
		Play(5, new Vector2(20f, 40f), 0f, "GravityPull");
		Assert.NotNull(Hero.GetComponent<TargetJoint2D>());
		Assert.Equal("Hang", Clip);
		Play(2, new Vector2(20f, 40f));
		Assert.Null(Hero.GetComponent<TargetJoint2D>());

		// Facing left, the muzzle is pinned at the hit point as well.
		Load();
		Body("Alice").position = new Vector2(-210f, 20f);
		Play(5, new Vector2(-20f, 40f), 0f, "GravityPull");
		Assert.InRange(Muzzle.position.x - Hero.GetComponent<TargetJoint2D>().target.x, -1f, 1f);
	}

	[Fact]
	public void Chronosphere_slows_the_crates_inside_until_it_expires()
	{
		Load();
		Play(2, At("Crate1"), 0f, "Chronosphere");
		Assert.NotNull(GameObject.Find("Chronosphere(Clone)"));
		// Inside the sphere the crate weighs 100 and ignores gravity; 150 frames later the sphere
		// is gone and mass 1 and gravity scale 1 are back.
		Assert.Equal((100f, 0f), (Body("Crate1").mass, Body("Crate1").gravityScale));
		Play(150);
		Assert.Null(GameObject.Find("Chronosphere(Clone)"));
		Assert.Equal((1f, 1f), (Body("Crate1").mass, Body("Crate1").gravityScale));
	}

	[Fact]
	public void Camera_leads_Alice_toward_the_cursor_and_draws_its_own_cursor()
	{
		// Cursor.visible is static, so it is set true first; the later false then shows the game
		// hid it, not an earlier test.
		Cursor.visible = true;
		Load();
		Play(2, new Vector2(100f, 0f));
		Assert.Equal(20f, Camera.main.transform.position.x - Hero.transform.position.x, 1);
		Assert.False(Cursor.visible);
		Assert.Contains(Host.Draws, d => d.texture.name == "Cursor" && d.rect.x == 480f - 8f && d.rect.y == 180f - 8f);
	}

	[Fact]
	public void Cursor_light_stands_at_the_cursor_in_the_world()
	{
		Load();
		Play(2, new Vector2(100f, 40f));
		Vector3 light = GameObject.Find("CursorLight").transform.position;
		Assert.Equal((100f, 40f, -1f), (light.x - Hero.transform.position.x, light.y - Hero.transform.position.y, light.z));
	}

	[Fact]
	public void Health_falls_regenerates_and_shows_in_the_bar_and_death_explodes_destroys_and_stops_the_turret()
	{
		Load();
		Health("Alice").TakeDamage(30f);
		Play(50);
		// Thirty damage and then 50 frames of regeneration leave 72 HP, and the full part of the
		// bar is drawn 72 wide from x 520.
		Assert.Equal(72f, Hp("Alice"), 1);
		Assert.Contains(Host.Draws, d => d.texture.name == "HpFull" && d.rect.x == 520f && System.Math.Abs(d.rect.width - 72f) < 0.1f);

		Body("Barrel").velocity = new Vector2(-300f, 0f);
		Play(5);
		Assert.Null(GameObject.Find("Barrel"));
		Assert.Equal(1, Logged("spawn Explosion"));

		Health("Turret").TakeDamage(30f);
		// No frame is played in between, so the turret stops within the TakeDamage call itself.
		Assert.False(GameObject.Find("Turret").GetComponent<LittleTurret>().active);
	}

	[Fact]
	public void Explosion_pushes_and_hurts_less_with_distance_and_goes_after_5_seconds()
	{
		Load();
		// From a blast spawned at (40, 8), the crate pushed harder must also lose more HP, and
		// Crate2 must still drop below 50.
		Object.Instantiate(Health("Barrel").explosionPrefab, new Vector3(40f, 8f, 0f), Quaternion.identity);
		Play(1);
		Assert.True(Body("Crate1").velocity.x > Body("Crate2").velocity.x && Body("Crate2").velocity.x > 0f);
		Assert.True(Hp("Crate1") < Hp("Crate2") && Hp("Crate2") < 50f);
		Play(250);
		Assert.Null(GameObject.Find("Explosion(Clone)"));
	}

	[Fact]
	public void Turret_patrols_while_Alice_is_hidden_and_fires_bursts_once_she_is_in_sight()
	{
		Load();
		Play(20);
		Assert.True(GameObject.Find("Turret").transform.position.x < 430f);
		Assert.Equal(0, Logged("spawn Bullet"));

		Body("Alice").position = new Vector2(380f, 20f);
		Play(200);
		Assert.True(GameObject.Find("LaserSight").GetComponent<SpriteRenderer>().color.a > 0.2f);
		Play(100);
		Assert.True(Logged("spawn Bullet") >= 12);
		Assert.True(Hp("Alice") < 90f);

		// Above the turret, with no ceiling behind Alice, the shots that miss her reach no collider.
		Load();
		Object.Destroy(GameObject.Find("Ceiling"));
		Body("Alice").gravityScale = 0f;
		Body("Alice").position = new Vector2(430f, 350f);
		// Zero exceptions logged over 400 frames shows that bullets whose path ends at no collider
		// are handled without throwing.
		Play(400);
		Assert.Equal(0, Logged("exception"));
		Assert.True(Logged("spawn Bullet") > 0);
	}

	[Fact]
	public void Missile_homes_in_and_blows_up_pushing_Alice()
	{
		Load(missile: true);
		Play(150);
		Assert.Null(GameObject.Find("Missile"));
		Assert.Equal(1, Logged("spawn MissileBlast"));
		Assert.True(Hero.transform.position.x > 10f);
	}

	[Fact]
	public void Terminal_text_shows_only_while_Alice_is_near()
	{
		Load();
		var text = GameObject.Find("Terminal").transform.Find("Text").GetComponent<MeshRenderer>();
		Assert.False(text.enabled);
		Body("Alice").position = new Vector2(-100f, 20f);
		Play(1);
		Assert.True(text.enabled);
	}

	[Fact]
	public void R_and_Alices_death_reload_the_level()
	{
		Load();
		GameObject first = Hero;
		Body("Alice").position = new Vector2(-50f, 20f);
		Play(1, null, 0f, "R");
		Play(2);
		// The stub's == operator treats a destroyed object as null; Assert.Null would check the
		// reference itself, which the old Alice still holds.
		Assert.True(first == null);
		// The reload puts the new Alice back at x 0, not at the -50 she was moved to.
		Assert.Equal(0f, Hero.transform.position.x);

		Object.Destroy(Hero);
		Play(2);
		// The count of 2 covers both reloads, the one from R and the one from her death.
		Assert.Equal(2, Logged("load scene 0"));
		Assert.NotNull(Hero);
	}
}
