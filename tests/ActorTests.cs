/*
 * Drives the player and enemy scripts through levels laid out in code. Each test passes a setup
 * callback to LoadScene that builds boxes, bodies and scripts, then steps the engine with
 * Engine.RunFrames or RunUntil while the keyboard is set through Input. The assertions read back
 * positions, velocities, animation names, sounds and the GameGlobal checkpoint. Every shape is a
 * BoxCollider2D from Box, so its edges follow from its centre and size. Many expected numbers come
 * from a speed times the 0.02 second step, or from the point where two box edges meet.
 */
using System;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Jobs 8 and 15 to 23: the player and the enemies, each in a level that the test lays out.
public class ActorTests : GameTest
{
    const string Level = "scenes/levels/level-1";

    public ActorTests()
    {
        Sound();
    }

    [Fact]
    public void PlayerWalksJumpsKeepsCheckPointDiesOnEnemyAndRestartsThere()
    {
        GochaController gocha = null;
        LoadScene(Level, 5, () =>
        {
            Ground();
            gocha = Gocha(0f);
            // The checkpoint is a trigger centred at (1, 0.5), the position expected in
            // LastCheckPointPosition after Gocha walks through it.
            Box("CheckPoint", 1f, 0.5f, 0.5f, 2f, true).tag = "CheckPoint";
            // The spike box spans x 9.5 to 10.5, so Gocha, half a unit wide on each side, touches
            // it with his centre at 9, which is the range checked once he dies.
            Box("Spikes", 10f, 0.5f).tag = "Enemy";
        });
        Walk(1f);
        Engine.RunFrames(25);
        Assert.Equal(2f, At(gocha).x, 2);
        Assert.Equal(new Vector2(1f, 0.5f), GameGlobal.instance.LastCheckPointPosition);

        Input.SetButton("Jump", true);
        Engine.RunFrames(1);
        // A jump force of 7 less one 0.02 s step of gravity at 9.81 gives 6.8038.
        Assert.Equal(7f - 9.81f * 0.02f, Body(gocha).velocity.y, 3);
        Assert.Equal("jump", SoundManager.instance.GochaSource.clip.name);
        Engine.RunFrames(10);
        Assert.True(Body(gocha).velocity.y < 5f);
        Input.SetButton("Jump", false);
        RunUntil(() => gocha.die);
        Assert.InRange(At(gocha).x, 8.9f, 9.01f);

        Walk(0f);
        // Reloading the level should bring Gocha back at the checkpoint's x of 1 rather than at
        // his start at 0.
        SceneManager.LoadScene(Level);
        Engine.RunFrames(2);
        Assert.Equal(1f, GameObject.Find("Gocha").transform.position.x, 3);
    }

    [Fact]
    public void WalkerPatrolsTurnsAtLedgeAndWallButNotAtGocha()
    {
        EnemyMoving walker = null;
        LoadScene(Level, 5, () =>
        {
            Box("Ground", -1.5f, -0.5f, 13f, 1f);
            Box("Wall", 4f, 1f, 1f, 2f);
            Gocha(-3f);
            walker = Enemy<EnemyMoving>("Walker", 0f, 0.5f, 4f, 2f);
            walker.render = walker.gameObject.AddComponent<SpriteRenderer>();
            walker.speedWalk = 100f;
            walker.direction = -1;
        });
        // Gocha at x -3 is inside the walker's 4 by 2 trigger from the start, yet its direction
        // must stay -1 for all 80 frames.
        for (int i = 0; i < 80; i++)
        {
            Engine.RunFrames(1);
            Assert.Equal(-1, walker.direction);
        }
        Assert.True(walker.findGocha);
        Assert.True(walker.render.flipX && walker.skeleton.Skeleton.FlipX);

        RunUntil(() => walker.direction == 1);
        // The ground's left edge is at -8, so the walker turns with its centre about half a unit
        // in, at -7.5.
        Assert.InRange(At(walker).x, -7.6f, -7.4f);
        Assert.False(walker.render.flipX || walker.skeleton.Skeleton.FlipX);
        Engine.RunFrames(1);
        // speedWalk 100 times the 0.02 s step gives 2.
        Assert.Equal(2f, Body(walker).velocity.x, 3);
        RunUntil(() => walker.direction == -1);
        Assert.InRange(At(walker).x, 2.4f, 2.6f);
    }

    [Fact]
    public void ChaserRunsAtGochaJumpsAtWallPlaysSoundAndShootsNearHim()
    {
        EnemyAngrien jumper = null, fighter = null;
        LoadScene(Level, 5, () =>
        {
            Ground();
            Box("Wall", -3f, 0.5f);
            Gocha(0f);
            jumper = Enemy<EnemyAngrien>("Jumper", -6f, 0.5f, 14f, 2f);
            jumper.canJump = true;
            jumper.jumpForce = 6f;
            fighter = Enemy<EnemyAngrien>("Fighter", 6f, 0.5f, 14f, 2f);
            fighter.canFight = fighter.hasSound = true;
            fighter.soundName = "lezginka";
            jumper.speedAngry = fighter.speedAngry = 100f;
        });
        RunUntil(() => Body(jumper).velocity.y > 0f);
        // The wall's left face is at -3.5; the jumper leaves the ground with its centre near -4.5.
        Assert.InRange(At(jumper).x, -4.6f, -4.4f);
        Assert.Equal(6f - 9.81f * 0.02f, Body(jumper).velocity.y, 3);
        // speedAngry 100 times 0.02 gives 2, negative because Gocha at 0 is to the fighter's left.
        Assert.Equal(-2f, Body(fighter).velocity.x, 3);
        Assert.Equal("go", fighter.skeleton.AnimationName);
        Assert.Equal("lezginka", SoundManager.instance.efxSource.clip.name);

        RunUntil(() => fighter.skeleton.AnimationName == "shot");
        Assert.InRange(Vector2.Distance(At(fighter), GameObject.Find("Gocha").transform.position), 1.9f, 2f);
    }

    [Fact]
    public void ChaserStopsAtLedgeUnlessItCanFallThenIsRemovedBelowLevel()
    {
        EnemyAngrien stopper = null, faller = null;
        LoadScene(Level, 5, () =>
        {
            Box("Ground", 0f, -0.5f, 2f, 1f);
            Box("Left", -7f, -0.5f, 6f, 1f);
            Box("Right", 7f, -0.5f, 6f, 1f);
            Gocha(0f);
            stopper = Enemy<EnemyAngrien>("Stopper", -7f, 0.5f, 16f, 14f);
            faller = Enemy<EnemyAngrien>("Faller", 7f, 0.5f, 16f, 14f);
            stopper.speedAngry = faller.speedAngry = 100f;
            faller.canFall = true;
        });
        Engine.RunFrames(200);
        // A destroyed object compares equal to null, but its transform can still be read, so At
        // gives where the faller was removed, below the gap between the grounds.
        Assert.True(faller == null);
        Assert.True(At(faller).y < -5.6f);
        // The left ground ends at -4, so the stopper halts with its centre about half a unit
        // inside that edge.
        Assert.InRange(At(stopper).x, -4.5f, -4.4f);
        Assert.Equal(0f, Body(stopper).velocity.x);
        Assert.Equal("go", stopper.skeleton.AnimationName);
    }

    [Fact]
    public void GuardChasesGochaThenWalksBackToItsPostAndStays()
    {
        EnemyStayAngry guard = null;
        // Walk is set before loading, so Gocha walks right from x 2 and out of the guard's 6 wide
        // trigger, which spans -3 to 3.
        Walk(1f);
        LoadScene(Level, 5, () =>
        {
            Ground();
            Gocha(2f);
            guard = Enemy<EnemyStayAngry>("Guard", 0f, 0.5f, 6f, 2f);
            guard.stayPoint = new GameObject("Post").transform;
            guard.stayPoint.position = new Vector2(0f, 0.5f);
            guard.runSpeed = 150f;
            guard.goSpeed = 100f;
        });
        Engine.RunFrames(10);
        // runSpeed 150 times 0.02 gives 3; the return speed of -2 below is goSpeed 100 times 0.02.
        Assert.Equal(3f, Body(guard).velocity.x, 3);
        Assert.Equal("run", guard.skeleton.AnimationName);
        RunUntil(() => !guard.findGocha);
        Assert.True(At(guard).x > 3f);
        Engine.RunFrames(1);
        Assert.Equal(-2f, Body(guard).velocity.x, 3);
        Assert.Equal("go", guard.skeleton.AnimationName);

        RunUntil(() => guard.skeleton.AnimationName == "stay");
        Engine.RunFrames(25);
        Assert.InRange(At(guard).x, 0.8f, 0.9f);
        Assert.Equal(Vector2.zero, Body(guard).velocity);
    }

    [Fact]
    public void ShooterFiresBulletsThatPassGochaAndGoAtAWallOrAfterTwoSeconds()
    {
        EnemyShooting shooter = null;
        GameObject wall = null;
        LoadScene(Level, 5, () =>
        {
            Ground();
            Gocha(3f);
            wall = Box("Wall", 5f, 1f, 1f, 2f);
            shooter = Enemy<EnemyShooting>("Shooter", 0f, 0.5f, 12f, 2f);
            shooter.bulletSpawn = new GameObject("Spawn").transform;
            shooter.bulletSpawn.position = new Vector2(1f, 0.5f);
            // The spawn point is placed before it is parented, and the parent setter keeps its
            // world position, so bullets start at x 1.
            shooter.bulletSpawn.parent = shooter.transform;
            shooter.bulletSpeed = 5f;
        });
        Engine.RunFrames(1);
        GameObject bullet = GameObject.Find("bullet(Clone)");
        Assert.Equal(5f, Body(bullet.transform).velocity.x, 3);
        Assert.Equal("shot", SoundManager.instance.efxSource.clip.name);
        // At 5 units a second, 20 frames carry a bullet 2 units to x 3, through Gocha, and it is
        // still there; by 40 frames it would be at 5, past the wall's face at 4.5, and it is gone.
        Engine.RunFrames(20);
        Assert.False(bullet == null);
        Engine.RunFrames(20);
        Assert.True(bullet == null);

        // With the wall off, the check below measures the bullet's lifetime of about 2 s.
        wall.SetActive(false);
        RunUntil(() => (bullet = GameObject.Find("bullet(Clone)")) != null);
        float fired = Time.time;
        Assert.InRange(fired, 1.05f, 1.09f);
        RunUntil(() => bullet == null);
        Assert.Equal(2f, Time.time - fired, 2);
    }

    [Fact]
    public void FlyerTurnsPastFlyRadiusAndAtAWallButNotAtGocha()
    {
        EnemyFlying flyer = null;
        LoadScene(Level, 5, () =>
        {
            Box("Ledge", 9.5f, 1.5f);
            Gocha(9.5f, 2.5f);
            Box("Wall", 6f, 3f, 1f, 2f);
            // The flyer starts at 8 with no sight trigger and no gravity; Gocha on the ledge at
            // 9.5 overlaps its path.
            flyer = Enemy<EnemyFlying>("Flyer", 8f, 3f, 0f, 0f);
            flyer.gameObject.AddComponent<SpriteRenderer>();
            Body(flyer).gravityScale = 0f;
            flyer.flySpeed = 100f;
        });
        RunUntil(() => Body(flyer).velocity.x < 0f);
        Assert.InRange(At(flyer).x, 9.95f, 10.1f);
        RunUntil(() => Body(flyer).velocity.x > 0f);
        // The wall spans 5.5 to 6.5, so the flyer turns with its centre at 7, where its left edge
        // meets the wall's right face.
        Assert.InRange(At(flyer).x, 6.95f, 7.1f);
    }

    [Fact]
    public void FollowerMovesTowardGochaOnlyWhileHeIsInItsTrigger()
    {
        FollowEnemy follower = null;
        GochaController gocha = null;
        LoadScene(Level, 5, () =>
        {
            Ground();
            gocha = Gocha(5f);
            follower = Enemy<FollowEnemy>("Bee", 0f, 3f, 6f, 6f);
            Body(follower).bodyType = RigidbodyType2D.Kinematic;
        });
        // Gocha at 5 is outside the bee's trigger, which spans -3 to 3, so the bee must not move.
        Engine.RunFrames(20);
        Assert.Equal(new Vector2(0f, 3f), At(follower));

        Walk(-1f);
        Engine.RunFrames(20);
        Walk(0f);
        float before = Vector2.Distance(At(follower), At(gocha));
        Engine.RunFrames(20);
        // Once Gocha has walked into the trigger and stopped, the bee closes 1 unit in 20 frames.
        Assert.Equal(1f, before - Vector2.Distance(At(follower), At(gocha)), 2);

        Walk(1f);
        Engine.RunFrames(50);
        Vector2 held = At(follower);
        Engine.RunFrames(20);
        Assert.Equal(held, At(follower));
    }

    [Fact]
    public void VehicleDrivesOnceTouchedThenExplodesAfterLiveTime()
    {
        DrivingEnemy car = null;
        LoadScene(Level, 5, () =>
        {
            Ground();
            Gocha(3f);
            // Gocha at 3 is already inside the car's trigger, which spans 3 to 7, so the car has
            // been touched by the first assertions.
            car = Enemy<DrivingEnemy>("Priora", 5f, 0.5f, 4f, 2f);
            car.gameObject.AddComponent<EdgeCollider2D>();
            car.SoundSource = car.gameObject.AddComponent<AudioSource>();
            car.HasSound = true;
            car.liveTime = 1f;
            car.driveSpeed = 3f;
            car.direction = 1f;
        });
        Assert.Null(car.GetComponent<EdgeCollider2D>());
        Assert.True(car.SoundSource.isPlaying);
        Assert.False(SoundManager.instance.musicSource.isPlaying);
        Engine.RunFrames(10);
        Assert.Equal(3f, Body(car).velocity.x, 3);

        RunUntil(() => car == null);
        GameObject boom = GameObject.Find("PrioraExplode(Clone)");
        // Driving from 5 at 3 units a second for the liveTime of 1 s puts the explosion at 8.
        Assert.Equal(8f, boom.transform.position.x, 2);
        Assert.Equal(At(car), At(boom.transform));
        Assert.True(SoundManager.instance.musicSource.isPlaying);
    }

    [Fact]
    public void RollerTurnsDynamicLosesItsEdgeAndIsRemovedTenSecondsLater()
    {
        RollingEnemy roller = null;
        LoadScene(Level, 5, () =>
        {
            Ground();
            Gocha(0f);
            roller = Enemy<RollingEnemy>("Stone", 1f, 2f, 2f, 4f);
            roller.gameObject.AddComponent<EdgeCollider2D>();
            Body(roller).bodyType = RigidbodyType2D.Kinematic;
        });
        // The body was set to Kinematic during setup, yet the roller is Dynamic once the level has
        // loaded.
        Assert.Equal(RigidbodyType2D.Dynamic, Body(roller).bodyType);
        Assert.Null(roller.GetComponent<EdgeCollider2D>());
        RunUntil(() => roller == null);
        Assert.InRange(Time.time, 10.04f, 10.1f);
        // Dropped from y 2, it rests on the ground's top at 0 with its centre at 0.5.
        Assert.Equal(0.5f, At(roller).y, 2);
    }

    [Fact]
    public void BogSlowsGochaWhileHeIsInsideAndRestoresHisSpeeds()
    {
        GochaController gocha = null;
        Walk(1f);
        LoadScene(Level, 5, () =>
        {
            Ground();
            gocha = Gocha(0f);
            var bog = Box("Bog", 5f, 0.5f, 3f, 1f, true).AddComponent<BogEnemy>();
            bog.maxSpeed = 1.5f;
            bog.jumpForce = 3f;
        });
        // The bog spans 3.5 to 6.5; while Gocha is inside it, his walk limit and jump force take
        // the bog's values.
        RunUntil(() => gocha.maxWalkVelocity == 1.5f);
        Assert.Equal(3f, gocha.jumpForce);
        Engine.RunFrames(1);
        Assert.Equal(1.5f, Body(gocha).velocity.x, 3);
        RunUntil(() => gocha.maxWalkVelocity == 4f);
        Assert.Equal(7f, gocha.jumpForce);
        // His speeds come back when his left edge clears the bog's right edge at 6.5, with his
        // centre at 7.
        Assert.InRange(At(gocha).x, 7f, 7.1f);
    }

    static GameObject Box(string name, float x, float y, float width = 1f, float height = 1f, bool trigger = false)
    {
        var box = Add<BoxCollider2D>(name, new Vector2(x, y));
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box.gameObject;
    }

    /// <summary>
    /// 60 wide with its top at y 0, so a unit box at y 0.5 rests on it.
    /// </summary>
    static void Ground() => Box("Ground", 0f, -0.5f, 60f, 1f);

    static GochaController Gocha(float x, float y = 0.5f)
    {
        GameObject gocha = Box("Gocha", x, y);
        gocha.tag = "Player";
        // The body goes on before the controller, so it is already there when AddComponent wakes
        // the controller.
        gocha.AddComponent<Rigidbody2D>();
        return gocha.AddComponent<GochaController>();
    }

    // An enemy as a level holds it: tagged Enemy, a body, a solid box, then its larger trigger.
    static T Enemy<T>(string name, float x, float y, float sightWidth, float sightHeight) where T : Component, new()
    {
        GameObject enemy = Box(name, x, y);
        enemy.tag = "Enemy";
        enemy.AddComponent<Rigidbody2D>();
        // A width of 0 leaves out the trigger, as the flyer test needs.
        if (sightWidth > 0f)
        {
            var sight = enemy.AddComponent<BoxCollider2D>();
            sight.size = new Vector2(sightWidth, sightHeight);
            sight.isTrigger = true;
        }
        // The script is added last, so when AddComponent wakes it, the body and both boxes are
        // already on the object.
        T script = enemy.AddComponent<T>();
        if (script is EnemyMoving moving)
        {
            moving.skeleton = enemy.AddComponent<SkeletonAnimation>();
        }
        return script;
    }

    static Rigidbody2D Body(Component c) => c.GetComponent<Rigidbody2D>();

    static Vector2 At(Component c) => c.transform.position;

    static void Walk(float axis) => Input.SetAxis("Horizontal", axis);

    static void RunUntil(Func<bool> done)
    {
        // Capped at 1000 frames, so a condition that never holds fails the assertion instead of
        // looping forever.
        for (int i = 0; i < 1000 && !done(); i++)
        {
            Engine.RunFrames(1);
        }
        Assert.True(done());
    }
}
