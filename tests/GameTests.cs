/*
 * Plays the example's lab scene in the stub engine, one physics step per PlayerLoop.Frame, and
 * checks the scripts' visible results: curtain height, screen texture, parenting, renderer flags,
 * velocities, mesh vertices and the lines the scripts write to the console. The constructor
 * captures console output, registers LabScene.Build as build index 0 and asks for it to load.
 * Helpers then advance time in seconds, press keys for one frame and move targets into place.
 * Because the engine's lists and the scripts' instances are static, each test depends on the load
 * that the constructor requests.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The tests share the engine's state and the scripts' static instances.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the example's lab scene and plays it frame by frame as the player would.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Fresh for each test, because xUnit builds a new instance of the class for each test.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    public GameTests()
    {
        // Only output written after this call reaches this test's log, which the log assertions
        // rely on.
        Console.SetOut(log);
        SceneManager.scenesInBuild = new Action[] { LabScene.Build };
        // The load happens at the end of the next frame. That frame still plays the previous
        // test's objects, which the load then destroys along with routines, timers and contacts.
        SceneManager.LoadScene(0);
        // One frame builds the scene, the next starts it.
        Run(0.04f);
    }

    static Challenge Current => GameManager._Instance.CurrentChallenge;

    static void Run(float seconds)
    {
        // Math.Round rounds halves to even. With the 0.02 s step implied by the constructor,
        // Run(1.6f) is 80 frames, 0.03 s gives 2 frames and 0.05 s also gives 2.
        for (int i = 0; i < Math.Round(seconds / Time.fixedDeltaTime); i++)
            PlayerLoop.Frame();
    }

    static void Press(KeyCode key, float seconds)
    {
        // Frame clears Input.keys at the end of each frame, so the key counts as pressed during
        // the first of these frames only.
        Input.Press(key);
        Run(seconds);
    }

    /// <summary>
    /// First throws if no object has that name, which fails the test instead of returning null.
    /// </summary>
    static T Find<T>(string name) where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().First(o => o.name == name);

    /// <summary>
    /// Passes when the two points are less than a thousandth of a unit apart.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f);

    static float CurtainHeight => Find<SetFade>("Curtain").transform.position.y;

    /// <summary>
    /// Names the texture the info screen shows, for example "Instructions" at the start or
    /// "GameOver" after a victory.
    /// </summary>
    static string Screen => InfoScreen._Instance.GetComponent<Renderer>().material.GetTexture("_MainTex").name;

    /// <summary>
    /// Carries the target into the mouth and holds it there until the mouth acts.
    /// </summary>
    static void Feed(Target target)
    {
        // Puts the target 0.1 to the right of the mouth; 1.6 s is 80 frames.
        target.transform.position = Mouth.Instance.transform.position + new Vector3(0.1f, 0, 0);
        Run(1.6f);
    }

    static void FinishFirstChallenge()
    {
        Current._TargetList.ForEach(Feed);
        // The extra 2.1 s lets the curtain close and the next challenge become current, as the
        // curtain test measures: about 1 s to show it, then 2 s more.
        Run(2.1f);
    }

    [Fact]
    public void StartShowsTheFirstChallengeBehindTheCurtainThenOpens()
    {
        // Only the first challenge is active; the one remaining challenge waits inactive.
        Assert.Equal("Challenge1", UnityEngine.Object.FindObjectsOfType<Challenge>().Single().name);
        Assert.False(GameManager._Instance._RemainingChallengeList.Single().gameObject.activeSelf);
        Assert.Equal("Instructions", Screen);
        Assert.Equal(0, CurtainHeight, 3);
        Run(6.1f);
        Assert.InRange(CurtainHeight, 9.5f, 10f);
        string[] lines = log.ToString().Split('\n');
        // The closing and closed sounds are logged before the curtain starts rising.
        Assert.Equal(new[] { "Start Close for 5", "LabPipe plays PipeClosing at pitch 1.00", "LabPipe plays PipeClosed at pitch 1.00" }, lines.Take(3));
        Assert.Contains("End Close for 5", lines);
    }

    [Fact]
    public void AnEdibleTargetHeldInTheMouthIsEatenAndCounted()
    {
        Target food = Current._TargetList[0];
        Mouth mouth = Mouth.Instance;
        food.transform.position = mouth.transform.position + new Vector3(0.1f, 0, 0);
        Run(1f);
        Assert.Same(mouth.transform, food.transform.parent);
        mouth._tAudioMixer.GetFloat("MouthVolume", out float volume);
        Assert.InRange(mouth._fYummyIntensity, 0.1f, 1f);
        // The mixer volume follows intensity linearly: at intensity 0.1 it is 0.1 * 25 - 15 =
        // -12.5, and at 1 it is 10.
        Assert.Equal(mouth._fYummyIntensity * 25 - 15, volume, 3);
        Run(0.6f);
        Assert.False(food.GetComponent<Renderer>().enabled);
        Assert.True(food.GetComponent<ParticleSystem>().isPlaying);
        Assert.Contains("Food1 plays Food1Sound", log.ToString());
        // The eaten target has left the remaining list, so only the second target is left.
        Assert.Equal(new[] { Current._TargetList[1] }, Current._RemainingTargets);
        Run(4.1f);
        Assert.False(food.gameObject.activeSelf);
        // A second target is taken into the mouth too.
        Target second = Current._TargetList[1];
        second.transform.position = mouth.transform.position + new Vector3(0.1f, 0, 0);
        Run(1f);
        // After eating, the mouth takes in a further target as well.
        Assert.Same(mouth.transform, second.transform.parent);
    }

    [Fact]
    public void AThrowableTargetIsSpatNotEaten()
    {
        FinishFirstChallenge();
        Target ball = Find<Target>("Ball");
        Feed(ball);
        Assert.Contains("Ptiuh!", log.ToString());
        Assert.Null(ball.transform.parent);
        // The ball is spat back the way it came in, towards +x.
        Assert.True(ball.GetComponent<Rigidbody>().velocity.x > 0);
        Assert.True(ball.GetComponent<Renderer>().enabled);
        Assert.Contains(ball, Current._RemainingTargets);
    }

    [Fact]
    public void APlugObjectiveCountsOnlyInItsOwnReceptor()
    {
        FinishFirstChallenge();
        Target plug = Find<Target>("Plug"), ball = Find<Target>("Ball");
        // The ball waits in the plug's receptor, where it must not count.
        ball.transform.position = plug._Receptor.transform.position;
        Feed(plug);
        Assert.False(plug.GetComponent<Renderer>().enabled);
        // Feeding the plug hides it without counting it.
        Assert.Equal(new[] { plug, ball }, Current._RemainingTargets);
        ball.transform.position = ball._Receptor.transform.position;
        // One step in its own receptor is enough for the ball to count and be hidden.
        Run(0.02f);
        Assert.Equal(new[] { plug }, Current._RemainingTargets);
        Assert.False(ball.GetComponent<Renderer>().enabled);
    }

    [Fact]
    public void TheLastObjectiveShowsTheNextChallengeWhileTheCurtainIsClosed()
    {
        // Waits for the curtain to open before feeding.
        Run(6f);
        Challenge first = Current, second = GameManager._Instance._RemainingChallengeList[0];
        Current._TargetList.ForEach(Feed);
        Run(1f);
        Assert.True(second.gameObject.activeSelf);
        Assert.False(first.gameObject.activeSelf);
        // One second after the last target, the next challenge is active while the curtain is
        // down.
        Assert.Equal(0, CurtainHeight, 3);
        Run(2f);
        Assert.Same(second, Current);
        Assert.InRange(CurtainHeight, 9.5f, 10f);
    }

    [Fact]
    public void TheLastChallengeDoneIsAVictoryAndTheSceneReloads()
    {
        FinishFirstChallenge();
        GameManager manager = GameManager._Instance;
        // Dropping every second-challenge target into its receptor completes the last challenge.
        Current._TargetList.ForEach(t => t.transform.position = t._Receptor.transform.position);
        Run(1.1f);
        Assert.Contains("Victory Yay", log.ToString());
        Assert.Equal("GameOver", Screen);
        Assert.Equal(0, CurtainHeight, 3);
        Run(19.8f);
        // At 19.8 s the scene has not reloaded yet; 0.2 s later the old manager is destroyed and a
        // new one exists.
        Assert.Same(manager, GameManager._Instance);
        Run(0.2f);
        // The test uses the == operator, which reports a destroyed object as null, instead of
        // Assert.Null, because the C# reference itself is still set.
        Assert.True(manager == null);
        Assert.NotNull(GameManager._Instance);
    }

    [Fact]
    public void SpaceRestartsTheCurrentChallenge()
    {
        Target food = Current._TargetList[0];
        Vector3 start = food.transform.position;
        Feed(food);
        // Waits until the eaten food has been deactivated, so the restart has to bring it back.
        Run(4.1f);
        Press(KeyCode.Space, 0.02f);
        Assert.True(food.gameObject.activeSelf && food.GetComponent<Renderer>().enabled);
        Assert.Same(Current.transform, food.transform.parent);
        Near(start, food.transform.position);
        // After the restart every target is pending again.
        Assert.Equal(Current._TargetList, Current._RemainingTargets);
    }

    [Fact]
    public void RClosesTheCurtainThenBuildsTheSceneAgain()
    {
        GameManager manager = GameManager._Instance;
        Run(6f);
        Press(KeyCode.R, 0.5f);
        // Half a second into the reload, the curtain is partly down, between 4 and 6.
        Assert.InRange(CurtainHeight, 4f, 6f);
        Run(0.56f);
        Assert.True(manager == null);
        Assert.NotNull(GameManager._Instance);
    }

    [Fact]
    public void TheHandHoldsOneGrabbableWhileTheTriggerIsHeld()
    {
        // Waits until the tentacles, and the hand on each one, exist.
        Run(1.1f);
        GrabObject hand = UnityEngine.Object.FindObjectsOfType<GrabObject>()[0];
        SteamVR_Controller.Device device = hand._GripControl.Device();
        device.pressed = SteamVR_Controller.ButtonMask.Trigger;
        // Each target is moved to the hand in turn while the trigger stays held; only the first
        // should be grabbed.
        foreach (Target target in Current._TargetList)
        {
            target.transform.position = hand.transform.position;
            Run(0.04f);
        }
        Assert.Same(Current._TargetList[0].gameObject, hand._Grabbed);
        SpringJoint joint = hand.GetComponentsInChildren<SpringJoint>().Single();
        Assert.Same(Current._TargetList[0].GetComponent<Rigidbody>(), joint.connectedBody);
        // A kinematic child body holds the target through a spring joint.
        Assert.True(joint.GetComponent<Rigidbody>().isKinematic);
        device.pressed = 0;
        Run(0.02f);
        Assert.Null(hand._Grabbed);
        // Letting go of the trigger destroys the joint's object within one step.
        Assert.True(joint.gameObject == null);
    }

    [Fact]
    public void OneSecondInEachTentacleIsAChainWithSoundTriggersAHandAndAMesh()
    {
        Tentacle tentacle = Find<Tentacle>("Tentacle_R");
        Run(0.96f);
        // At 0.96 s the chain is still unbuilt, and 0.06 s later it exists.
        Assert.Null(tentacle.TentacleCells);
        Run(0.06f);
        TentacleCell[] cells = tentacle.TentacleCells;
        // Each cell after the first hangs from the previous cell's body: nine cells and eight
        // links.
        Assert.Equal(tentacle.TentacleRBs.Take(8), cells.Skip(1).Select(c => c.DJ.connectedBody));
        Assert.Equal(new[] { 2, 5, 8 }, cells.Where(c => c.GetComponentsInChildren<TentacleSndTrigger>().Any()).Select(c => c.Index));
        Assert.Same(tentacle._GripControl, cells[8].GetComponentsInChildren<GrabObject>().Single()._GripControl);
        // The mesh has 8 vertices for each of the 9 cells.
        Assert.Equal(9 * 8, tentacle._tMesh.vertices.Length);

        // A straight, evenly spaced chain is at rest, wherever it stands, and its cells touch
        // without setting off their own sound triggers.
        for (int a = 0; a < 9; a++)
            cells[a].transform.position = new Vector3(100, 0, 2 * a);
        // Cells 2 apart along a straight line form the rest state, so one step must leave the
        // inner cells' velocities unchanged.
        Vector3[] velocities = tentacle.TentacleRBs.Select(rb => rb.velocity).ToArray();
        Run(0.02f);
        for (int a = 1; a < 8; a++)
            Near(velocities[a], tentacle.TentacleRBs[a].velocity);
        Assert.DoesNotContain("plays Tentacle", log.ToString());

        Rigidbody tip = tentacle.TentacleRBs[8];
        Vector3 before = tip.velocity;
        Run(0.02f);
        Vector3 unsteered = tip.velocity - before;
        tentacle._GripControl.Device().axis = new Vector2(0, 1);
        before = tip.velocity;
        Run(0.02f);
        // The steering change is the tip's extra velocity beyond the unsteered change: 5 along the
        // parent's forward, times 0.02 s, divided by the tip's mass.
        Near(tentacle._Parent.forward * 5 * Time.fixedDeltaTime / tip.mass, tip.velocity - before - unsteered);

        tentacle.CellDistanceAim = 2;
        float first = cells[1].DJ.minDistance;
        Run(0.02f);
        // Raising the aim makes minDistance grow step by step: at least 2.1 after one step, then
        // at least 0.1 more after the next.
        Assert.InRange(first, 2.1f, cells[1].DJ.minDistance - 0.1f);
        Run(1f);
        Assert.InRange(cells[1].DJ.minDistance, 3.7f, 3.9f);
    }

    [Fact]
    public void ASoundTriggerTouchingSomethingPlaysATentacleClip()
    {
        Run(2.6f);
        TentacleSndTrigger trigger = Find<TentacleSndTrigger>("Tentacle_L_SndTrigger(Clone)5");
        // Clearing the log makes the triggered clip the first line, which the anchored pattern
        // needs.
        log.GetStringBuilder().Clear();
        Current._TargetList[0].transform.position = trigger.transform.position;
        Run(0.02f);
        Assert.Matches(@"^Tentacle_L_SndTrigger\(Clone\)5 plays Tentacle[1-4] at pitch", log.ToString());
        // Each play gets a random pitch between 0.8 and 1.2.
        Assert.InRange(trigger.GetComponent<AudioSource>().pitch, 0.8f, 1.2f);
    }

    [Fact]
    public void GetRndSoundAvoidsTheLastThreeAndKeepsEachSidesCooldown()
    {
        // The scene loaded again, as R does.
        SceneManager.LoadScene(0);
        Run(0.04f);
        // A marker value for the left cooldown, checked afterwards to show that the draws leave it
        // untouched.
        TentacleSound._fLeftCD = -1;
        for (int i = 0; i < 20; i++)
        {
            // The three indices used last are copied before each draw, because the draw updates
            // them.
            int[] lastThree = TentacleSound._iLastUsed.ToArray();
            AudioClip clip = TentacleSound.GetRndSound(true);
            Assert.DoesNotContain(Array.IndexOf(TentacleSound.Instance._tSounds, clip), lastThree);
        }
        Assert.Equal(-1, TentacleSound._fLeftCD);
        Assert.InRange(TentacleSound._fRightCD, 0.5f, 1.5f);
    }

    [Fact]
    public void MouthTentaclesAreATaperingTubeThatWigglesFasterAsIntensityRises()
    {
        MouthTentacles tentacles = Find<MouthTentacles>("MouthTentacles");
        // Fixing the random offset makes the wiggle the same on each run.
        tentacles._fRdnTimeOffset = 0.25f;
        Mouth.Instance._bManualDebugIntensity = true;
        // Each ring has 10 vertices, and there are 6 rings.
        Vector3[] Ring(int node) => tentacles._tMesh.vertices.Skip(node * 10).Take(10).ToArray();
        // The radius is the distance of a ring's first vertex from its centre; the tube narrows by
        // 0.024 from ring 1 to ring 5.
        float Radius(int node) => (Ring(node)[0] - Ring(node).Aggregate((a, b) => a + b) / 10).magnitude;
        int Crossings(float intensity)
        {
            Mouth.Instance._fYummyIntensity = intensity;
            int crossings = 0;
            float last = 0;
            for (int frame = 0; frame < 100; frame++)
            {
                Run(0.02f);
                float y = Ring(3).Average(v => v.y);
                // This counts sign changes of ring 3's mean height over 100 frames. Because last
                // starts at 0, the first frame never counts.
                if (y * last < 0)
                    crossings++;
                last = y;
            }
            return crossings;
        }
        Assert.Equal(6 * 10, tentacles._tMesh.vertices.Length);
        Assert.Equal(0.024f, Radius(1) - Radius(5), 3);
        Assert.True(Crossings(1) > Crossings(0));
    }

    [Fact]
    public void OAndCTurnTheLidAndEachMoveStopsTheOneRunning()
    {
        Transform lid = Find<SubjectContener>("SubjectContener")._tTop;
        Press(KeyCode.O, 1f);
        // After 1 s the lid reads about 330 degrees, that is, 30 degrees open.
        Assert.InRange(lid.localRotation.eulerAngles.x, 329f, 331f);
        Press(KeyCode.C, 1.1f);
        // Back at closed, the angle may read just under 360, and % 360 wraps it into the same
        // range as just over 0.
        Assert.InRange(lid.localRotation.eulerAngles.x % 360, 0f, 1f);
        Press(KeyCode.O, 3.1f);
        Assert.InRange(lid.localRotation.eulerAngles.x, 269f, 271f);
        // Only one line ending in "ing" for each key press means each new move stopped the one
        // before it.
        Assert.Equal(new[] { "Opening", "Closing", "Opening" }, log.ToString().Split('\n').Where(l => l.EndsWith("ing")));
    }

    [Fact]
    public void TheSquidTentacleIsAChainOfJointCopiesOneUnitApart()
    {
        ConfigurableJoint[] nodes = UnityEngine.Object.FindObjectsOfType<ConfigurableJoint>();
        Rigidbody previous = Find<GenerateSquidTentacle>("Squid").GetComponent<Rigidbody>();
        // Ten joints, each connected to the one before and one unit along its forward. The test
        // relies on FindObjectsOfType returning them in chain order.
        Assert.Equal(10, nodes.Length);
        foreach (ConfigurableJoint node in nodes)
        {
            Assert.Same(previous, node.connectedBody);
            Near(previous.transform.position + previous.transform.forward, node.transform.position);
            previous = node.GetComponent<Rigidbody>();
        }
    }

    [Fact]
    public void TheBodyFollowsItsControllerWithTheLastStepsVelocity()
    {
        VelocityTracker tracker = Find<VelocityTracker>("Body");
        Transform controller = tracker._Parent;
        controller.position += new Vector3(0.1f, 0, 0);
        Run(0.04f);
        Near(controller.position - controller.forward * 0.1f, tracker.transform.position);
        Near(new Vector3(-1, 0, 0), tracker.transform.forward);
        // The body trails the controller by 0.1 along its forward, faces -x, and its velocity
        // points along the move.
        Near(new Vector3(1, 0, 0), tracker.GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void TheTestSphereSpinsAndBobsAroundItsShiftedStart()
    {
        Transform sphere = Find<Sphere_testmerge>("Sphere_testmerge").transform;
        Run(0.5f);
        Near(new Vector3(1, 2 + Mathf.Sin((Time.time - Time.deltaTime) * 2), 13), sphere.position);
        // That makes 26 Updates: the constructor's second frame plus the 25 frames of Run(0.5f),
        // at 45 degrees per second each.
        Assert.Equal(26 * 45 * Time.deltaTime, sphere.rotation.eulerAngles.y, 2);
    }

    [Fact]
    public void AnObjectiveCountsOnceAndOnlyForItsOwnChallenge()
    {
        Challenge first = Current;
        FinishFirstChallenge();
        first.CompleteObjective(first._TargetList[0]);
        // Completing an already counted target, or one from another challenge, must change
        // nothing.
        Current.CompleteObjective(first._TargetList[1]);
        Run(1.1f);
        Assert.DoesNotContain("Victory Yay", log.ToString());
        Assert.Equal(2, Current._RemainingTargets.Count);
    }
}
