// The host's prefabs: the rockets, their damaged wrecks, shots, explosions, weapon looks and the AI rocket, built in
// code as the game's prefab assets would hold them. Scenes get them with Prefabs.get(name).
using UnityEngine;

/// <summary>
/// Builders for every prefab the host offers: registerAll hands each name and builder to
/// EngineLoop, and get asks EngineLoop for the named one.
/// </summary>
public static class Prefabs
{
    public static GameObject get(string name) { return EngineLoop.prefab(name); }

    /// <summary>
    /// Explosion and Sparkles are registered ahead of the shots and rockets whose builders ask for
    /// them through get.
    /// </summary>
    public static void registerAll()
    {
        EngineLoop.registerPrefab("Explosion", root => particles(root, true));
        EngineLoop.registerPrefab("PhaserExplosion", root => particles(root, true));
        // Sparkles gets no remover and has playOnAwake off, and the assignment inside the lambda
        // caps it at 30 particles.
        EngineLoop.registerPrefab("Sparkles", root => particles(root, false).maxParticles = 30);

        // A laser's trail dies a second after it is fired, and the shot with it.
        EngineLoop.registerPrefab("Laser", root => { shot(root, 0.15f, false); particles(root, true); });
        // Grenades and fragments fall under gravity, unlike the laser; their spheres have radius
        // 0.2 and 0.1, against the laser's 0.15.
        EngineLoop.registerPrefab("Grenade", root => shot(root, 0.2f, true));
        EngineLoop.registerPrefab("Fragment", root => shot(root, 0.1f, true));
        EngineLoop.registerPrefab("Phaser", root =>
        {
            root.AddComponent<LineRenderer>();
            root.AddComponent<NetworkView>();
        });
        // The five looks share one builder; only the root's name, copied into the material name,
        // tells them apart.
        foreach (string look in new[] { "DefaultWeaponAppearance", "CannonAppearance", "GrenadeAppearance", "BurstGunAppearance", "PhaserAppearance" })
            EngineLoop.registerPrefab(look, weaponLook);

        // Per rocket: rotation speed, thrust (m/s² = value / 50), top speed, weapon loading time.
        EngineLoop.registerPrefab("Rocket_Beginner", root => rocket(root, 500, 1000, 12, 0.5f));
        EngineLoop.registerPrefab("Rocket_Skilled", root => rocket(root, 600, 1250, 14, 0.4f));
        EngineLoop.registerPrefab("Rocket_Expert", root => rocket(root, 700, 1500, 16, 0.3f));
        foreach (string name in new[] { "Rocket_Beginner_Damaged", "Rocket_Skilled_Damaged", "Rocket_Expert_Damaged" })
            EngineLoop.registerPrefab(name, damagedRocket);
        EngineLoop.registerPrefab("AIRocket", aiRocket);
    }

    /// <summary>
    /// With removeWhenDead the system gets the remover component and keeps the default playOnAwake;
    /// without it the system has no remover and does not play on awake.
    /// </summary>
    private static ParticleSystem particles(GameObject go, bool removeWhenDead)
    {
        ParticleSystem system = go.AddComponent<ParticleSystem>();
        if (removeWhenDead) go.AddComponent<RemoveParticlesAfterParticleSystemHasDied>();
        else system.playOnAwake = false;
        return system;
    }

    /// <summary>
    /// Every shot is tagged Ammo and has its Z position frozen, so it stays in the plane the
    /// rockets fly in.
    /// </summary>
    private static void shot(GameObject root, float radius, bool gravity)
    {
        root.tag = "Ammo";
        Rigidbody body = root.AddComponent<Rigidbody>();
        body.useGravity = gravity;
        body.constraints = RigidbodyConstraints.FreezePositionZ;
        root.AddComponent<SphereCollider>().radius = radius;
        root.AddComponent<Ammo_Collision>().explosion = get("Explosion");
        root.AddComponent<NetworkView>();
    }

    // The shot spawn is the first child: Weapon takes GetChild(0).
    private static void weaponLook(GameObject root)
    {
        Scenes.obj("ShotSpawn", root, 0, 1.2f, 0);
        // The material is named after the prefab, for example CannonAppearance, so each look can
        // be told apart by name.
        root.AddComponent<Renderer>().material = new Material { name = root.name };
        root.AddComponent<NetworkView>();
        root.AddComponent<WeaponParentTransformNetworkLinker>();
    }

    /// <summary>
    /// Shared body for the player and AI rockets: drag 0.5 for both, Z position frozen and rotation
    /// allowed only about Z, so motion stays in the XY plane.
    /// </summary>
    private static Rigidbody body(GameObject go, float mass, float angularDrag)
    {
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.mass = mass;
        body.drag = 0.5f;
        body.angularDrag = angularDrag;
        body.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
        return body;
    }

    /// <summary>
    /// A hull under the given parent with a 0.6 sphere collider; its material takes the given name,
    /// which rocket passes as the prefab's own name.
    /// </summary>
    private static GameObject mesh(string name, GameObject parent, string material)
    {
        GameObject mesh = Scenes.obj(name, parent);
        mesh.AddComponent<SphereCollider>().radius = 0.6f;
        mesh.AddComponent<Renderer>().material = new Material { name = material };
        return mesh;
    }

    // Mass 1000 makes TurboBooster's 15000 impulse a 15 m/s boost.
    private static void rocket(GameObject root, float rotationSpeed, float acceleration, float maxSpeed, float loadingTime)
    {
        root.tag = "Player";
        NetworkedAndShootingPlayerRocketBehaviour rocket = root.AddComponent<NetworkedAndShootingPlayerRocketBehaviour>();
        rocket.rotationSpeed = rotationSpeed;
        rocket.shipAccelerationSpeed = acceleration;
        rocket.shipMaxSpeed = maxSpeed;
        rocket.weaponLoadingTimeSeconds = loadingTime;
        // Mass 1000 with angular drag 4; the AI rocket gets mass 1 and angular drag 10 from the
        // same helper.
        body(root, 1000, 4);
        root.AddComponent<TurboBooster>();
        root.AddComponent<NetworkView>();
        RotateAccordingToAccelerometerBehaviour tilt = root.AddComponent<RotateAccordingToAccelerometerBehaviour>();

        // Only MeshParent goes to the tilt behaviour, so the hull under it can lean while the
        // root, the mounts and the engine objects are not in that list.
        GameObject meshParent = Scenes.obj("MeshParent", root);
        mesh("Mesh_Rocket", meshParent, root.name);
        tilt.transformsToTilt = new[] { meshParent.transform };
        // Eight mounts on the root, clear of the hull: the shot spawns 1.2 above a mount.
        for (int i = 0; i < NetworkedAndShootingPlayerRocketBehaviour.numWeapons; i++)
            Scenes.obj("WeaponAttachmentPoint" + (i + 1), root, i % 2 == 0 ? 0.8f : -0.8f, 0.3f - 0.2f * (i / 2), 0);
        // Fumes and flame share one point 0.8 below the root and, built without the remover, do
        // not play on awake.
        rocket.EngineFumes = particles(Scenes.obj("EngineFumes", root, 0, -0.8f, 0), false);
        rocket.EngineFlame = particles(Scenes.obj("EngineFlame", root, 0, -0.8f, 0), false);
        // The rocket holds the Sparkles prefab's own system rather than a child of its own.
        rocket.Sparkles = get("Sparkles").GetComponent<ParticleSystem>();
    }

    private static void damagedRocket(GameObject root)
    {
        // The pieces and the x and y arrays are read by the same index: cockpit at (0, 0.8), left
        // wing at (-0.9, 0), right wing at (0.9, 0), engine at (0, -0.9).
        string[] pieces = { "Player_Spaceship_Damaged_Hull_Cockpit", "Player_Spaceship_Damaged_Wing_Left", "Player_Spaceship_Damaged_Wing_Right", "Player_Spaceship_Damaged_Engine" };
        float[] x = { 0, -0.9f, 0.9f, 0 }, y = { 0.8f, 0, 0, -0.9f };
        for (int i = 0; i < pieces.Length; i++)
        {
            GameObject piece = Scenes.obj(pieces[i], root, x[i], y[i], 0);
            // Each piece gets its own Rigidbody and a 0.4 box collider.
            piece.AddComponent<Rigidbody>();
            piece.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
        }
    }

    // AIBehavior finds its mount by name, so the mount is the AI's own child.
    private static void aiRocket(GameObject root)
    {
        AIBehavior ai = root.AddComponent<AIBehavior>();
        ai.rotationSpeed = 15;
        ai.shipAccelerationSpeed = 25;
        ai.shipMaxSpeed = 20;
        body(root, 1, 10);
        mesh("Mesh_AIRocket", root, "AIRocket");
        Scenes.obj("AIWeaponAttachmentPoint1", root, 0.8f, 0.3f, 0);
        // The prefab's root starts at (12, 12, 0).
        root.transform.position = new Vector3(12, 12, 0);
    }
}
