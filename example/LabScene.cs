// The lab scene as the Unity scene held it: every script of src/ on its object, and every public
// field that a script reads wired. Prefabs are kept under an inactive root, out of the scene.
// Textures and the pipe's clips are blank placeholders.
using UnityEngine;
using UnityEngine.Audio;

public static class LabScene
{
    /// <summary>
    /// The order of steps matters here: the stub's AddComponent sends Awake at once to a script on
    /// an active object. So a component that a script looks up in Awake, such as LabPipe's
    /// AudioSource, is added ahead of that script. Public fields set after AddComponent are still
    /// unset while Awake runs.
    /// </summary>
    public static void Build()
    {
        Transform prefabs = Make("Prefabs", Vector3.zero).transform;
        // The root goes inactive before any child is added. The prefabs under it are never woken,
        // and FindObjectsOfType, which keeps only objects active in the hierarchy, skips them.
        prefabs.gameObject.SetActive(false);

        // The curtain comes before GameManager, so that its Start takes its base position first.
        SetFade curtain = Make("Curtain", new Vector3(0, 0, 3)).AddComponent<SetFade>();
        GameManager gameManager = Make("GameManager", Vector3.zero).AddComponent<GameManager>();
        // The event starts as a fresh instance, and the curtain's SetFloat is added as its
        // listener.
        gameManager.SetFloatValue = new GameManager.SetFloat();
        gameManager.SetFloatValue.AddListener(curtain.SetFloat);

        GameObject screen = Make("InfoScreen", new Vector3(0, 3, 4));
        screen.AddComponent<MeshRenderer>();
        InfoScreen infoScreen = screen.AddComponent<InfoScreen>();
        infoScreen._Instructions = new Texture { name = "Instructions" };
        infoScreen._GameOverTexture = new Texture { name = "GameOver" };

        GameObject pipe = Make("LabPipe", new Vector3(0, 4, 0));
        pipe.AddComponent<AudioSource>();
        // LabPipe.PipeSound picks clips by index, so their order matters: clip 0 plays as the
        // curtain starts closing, clip 1 once it is closed.
        pipe.AddComponent<LabPipe>()._tSounds = new[] { new AudioClip { name = "PipeClosing" }, new AudioClip { name = "PipeClosed" } };

        GameObject sounds = Make("SoundManager", Vector3.zero);
        sounds.AddComponent<SoundManager>();
        sounds.AddComponent<TentacleSound>();

        GameObject mouth = Make("Mouth", new Vector3(0, 1, 0));
        Sphere(mouth, 0.5f, true);
        mouth.AddComponent<AudioSource>();
        mouth.AddComponent<Mouth>()._tAudioMixer = new AudioMixer { name = "Mixer" };
        GameObject mouthTentacles = Make("MouthTentacles", mouth.transform.position, mouth.transform);
        mouthTentacles.AddComponent<MeshFilter>();
        mouthTentacles.AddComponent<MeshRenderer>();
        mouthTentacles.AddComponent<MouthTentacles>()._fRadius = 0.05f;
        Transform node = mouthTentacles.transform;
        // Builds a chain of five nodes, each a child of the last and 0.1 ahead along its forward.
        // With no rotation set, forward is +z, so Node1 sits at (0, 1, 0.1) and Node5 at (0, 1,
        // 0.5).
        for (int i = 1; i < 6; i++)
            node = Make("Node" + i, node.position + node.forward * 0.1f, node).transform;

        SubjectContener contener = Make("SubjectContener", Vector3.zero).AddComponent<SubjectContener>();
        contener._tTop = Make("Lid", new Vector3(0, 2, 0), contener.transform).transform;

        Transform food = Make("Challenge1", Vector3.zero).AddComponent<Challenge>().transform;
        Target(food, "Food1", new Vector3(2, 0, 0), TargetType.Edible, ObjectiveType.FreeChampInsideTheMouth, null);
        Target(food, "Food2", new Vector3(3, 0, 0), TargetType.Edible, ObjectiveType.FreeChampInsideTheMouth, null);
        Transform plugs = Make("Challenge2", Vector3.zero).AddComponent<Challenge>().transform;
        // The receptor argument is built before Target runs. Each receptor therefore comes just
        // ahead of its object among Challenge2's children: PlugReceptor, Plug, BallReceptor, Ball.
        Target(plugs, "Plug", new Vector3(2, 0, 2), TargetType.Edible, ObjectiveType.Plug, Receptor(plugs, "PlugReceptor", new Vector3(-2, 0, 2)));
        Target(plugs, "Ball", new Vector3(3, 0, 2), TargetType.Throwable, ObjectiveType.Plug, Receptor(plugs, "BallReceptor", new Vector3(-3, 0, 2)));

        // This one hand and one sound trigger, both under the inactive root, are handed to both
        // controllers as their prefabs.
        GameObject hand = Make("Hand", Vector3.zero, prefabs);
        Sphere(hand, 0.5f, true);
        hand.AddComponent<GrabObject>();
        GameObject soundTrigger = Make("SndTrigger", Vector3.zero, prefabs);
        Sphere(soundTrigger, 0.5f, true);
        soundTrigger.AddComponent<AudioSource>();
        soundTrigger.AddComponent<TentacleSndTrigger>();
        Controller("_L", new Vector3(-10, 1, 0), hand, soundTrigger);
        Transform right = Controller("_R", new Vector3(10, 1, 0), hand, soundTrigger);

        // Body is placed at the right controller, (10, 1, 0), which becomes the tracker's _Parent
        // with a 90 degree offset about y.
        GameObject body = Make("Body", right.position);
        body.AddComponent<Rigidbody>();
        VelocityTracker tracker = body.AddComponent<VelocityTracker>();
        tracker._Parent = right;
        tracker._RotationOffset = new Vector3(0, 90, 0);

        GameObject squidJoint = Make("SquidJoint", Vector3.zero, prefabs);
        squidJoint.AddComponent<Rigidbody>();
        GameObject squid = Make("Squid", new Vector3(0, 0, -10));
        squid.AddComponent<Rigidbody>();
        // The left side of this assignment is evaluated first, so GenerateSquidTentacle is added
        // and woken before the ConfigurableJoint exists. Its _ModelJoint is still null during
        // Awake.
        squid.AddComponent<GenerateSquidTentacle>()._ModelJoint = squidJoint.AddComponent<ConfigurableJoint>();

        Make("Sphere_testmerge", new Vector3(0, 0, 10)).AddComponent<Sphere_testmerge>()._tRotation = new Vector3(0, 45, 0);
    }

    /// <summary>
    /// A controller with its handler and grip point, and its tentacle, named with the side.
    /// </summary>
    static Transform Controller(string side, Vector3 position, GameObject hand, GameObject soundTrigger)
    {
        GameObject controller = Make("Controller" + side, position);
        // The tentacle is its own root at the controller's position, not a child of it. It gets
        // its Rigidbody before the Tentacle script, so the Rigidbody is already there when the
        // script wakes.
        GameObject arm = Make("Tentacle" + side, position);
        arm.AddComponent<Rigidbody>();
        Tentacle tentacle = arm.AddComponent<Tentacle>();
        tentacle.TentacleLength = 9;
        tentacle.TentaclePHMat = new PhysicMaterial();
        tentacle.TentacleMat = new Material();
        tentacle._Parent = controller.transform;
        // The grip handler and grip point sit on the controller object; the tentacle only holds
        // references to them.
        tentacle._GripControl = controller.AddComponent<ViveGrip_ControllerHandler>();
        tentacle._VGP = controller.AddComponent<ViveGrip_GripPoint>();
        tentacle.HandPrefab = hand;
        tentacle._tSndTriggerPrefab = soundTrigger;
        return controller.transform;
    }

    static void Target(Transform challenge, string name, Vector3 position, TargetType type, ObjectiveType objective, ObjectiveReceptor receptor)
    {
        GameObject go = Make(name, position, challenge);
        go.AddComponent<Rigidbody>();
        Sphere(go, 0.1f, false);
        go.AddComponent<MeshRenderer>();
        go.AddComponent<AudioSource>().clip = new AudioClip { name = name + "Sound" };
        go.AddComponent<ParticleSystem>();
        go.AddComponent<ViveGrip_Grabbable>();
        // Target goes on last, so every component above already exists when it wakes. Its three
        // fields are set only after that.
        Target target = go.AddComponent<Target>();
        target._eType = type;
        target._eObjectiveType = objective;
        target._Receptor = receptor;
    }

    static ObjectiveReceptor Receptor(Transform challenge, string name, Vector3 position)
    {
        GameObject go = Make(name, position, challenge);
        // A receptor is a trigger of radius 0.2, twice the radius of a target's solid sphere.
        Sphere(go, 0.2f, true);
        return go.AddComponent<ObjectiveReceptor>();
    }

    static void Sphere(GameObject go, float radius, bool trigger)
    {
        SphereCollider collider = go.AddComponent<SphereCollider>();
        collider.radius = radius;
        collider.isTrigger = trigger;
    }

    static GameObject Make(string name, Vector3 position, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        // Parenting comes first, so the position set next is a world position that the Transform
        // turns into a local one. Lid, at (0, 2, 0) under SubjectContener at the origin, keeps
        // local (0, 2, 0). Node1, under MouthTentacles at (0, 1, 0), gets local (0, 0, 0.1).
        go.transform.SetParent(parent);
        go.transform.position = position;
        return go;
    }
}
