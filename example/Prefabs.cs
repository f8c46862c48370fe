// The host's part: the prefabs (players, enemies with their bullets, boss, civilian, coin,
// pickups, the GameController of the test scene) with colliders, layers, tags and animator data.
using System.Collections.Generic;
using DefendersOfShrine;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Static store of the game's prefabs. Build creates each one once, keeps it in a public field
    /// that the scene builders reference, and registers it with Host. Every field stays null until
    /// the callback that Build hands to Host.Asset has run.
    /// </summary>
    static class Prefabs
    {
        /// <summary>
        /// Layer numbers assigned to GameObject.layer. Shootable goes on enemies and on the crates
        /// and barrels of missions. IgnoreRaycast (Unity's built-in layer 2) goes on the
        /// trigger-only objects: daggers, knives, bullets, coins and pickups.
        /// </summary>
        public const int Shootable = 8, IgnoreRaycast = 2;
        /// <summary>
        /// One player prefab per character, indexed 0..6. Scenes.CharacterManagerObject hands this
        /// same array to CharacterManager.characterObject.
        /// </summary>
        public static GameObject[] players;
        public static GameObject dagger, gunner, boss, civilian, coin, magazine, health, fullMagazine, armor, magnet, gameController;

        /// <summary>
        /// The child is parented with worldPositionStays false, so it keeps its local defaults
        /// relative to the parent. The active flag is set last. A child passed active = true under
        /// an inactive parent is still inactive in the hierarchy, as with Dagger under PistolPose.
        /// </summary>
        static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

        /// <summary>
        /// The offset moves the box along x only, ahead of the object's centre. For example, the
        /// player's 1.2 by 1.2 dagger box sits 0.7 in front, and an enemy's knife box sits 0.6 in
        /// front.
        /// </summary>
        static BoxCollider2D Box(GameObject go, float w, float h, bool trigger, float ox = 0)
        {
            var c = Add<BoxCollider2D>(go);
            c.size = new Vector2(w, h);
            c.isTrigger = trigger;
            c.offset = new Vector2(ox, 0);
            return c;
        }

        /// <summary>
        /// Events are (time, method name) pairs appended to the state. When at equals length, as
        /// with PlayerPistolAnimation at (0.3, 0.3), the event comes at the very end of the clip.
        /// </summary>
        static AnimatorState State(string name, float length, bool loop, params (float at, string method)[] events)
        {
            var s = new AnimatorState { name = name, length = length, loop = loop };
            s.events.AddRange(events);
            return s;
        }

        /// <summary>
        /// Two layers run side by side. Layer 0 handles movement: it is chosen from the isMoving
        /// and isMovingUp flags, with PlayerIdle as the default. Layer 1 plays one-shot actions and
        /// otherwise rests in the looping Empty state. Program.Describe prints these two layers as
        /// anim=layer0/layer1.
        /// </summary>
        static AnimatorController PlayerController()
        {
            var moves = new AnimatorLayer { defaultState = "PlayerIdle" };
            moves.states.Add(State("PlayerIdle", 1, true));
            var move = State("PlayerMove", 0.6f, true); move.when["isMoving"] = true; moves.states.Add(move);
            var up = State("PlayerMoveUp", 0.6f, true); up.when["isMovingUp"] = true; moves.states.Add(up);
            var actions = new AnimatorLayer { defaultState = "Empty" };
            actions.states.Add(State("Empty", 1, true));
            actions.states.Add(State("PlayerPistolAnimation", 0.3f, false, (0.3f, "PistolStartShot")));
            actions.states.Add(State("PlayerRifleShoot", 0.1f, false));
            actions.states.Add(State("PlayerDaggerHit", 0.4f, false));
            actions.states.Add(State("PlayerHit", 0.2f, false));
            var c = new AnimatorController();
            c.layers.Add(moves);
            c.layers.Add(actions);
            return c;
        }

        /// <summary>
        /// One layer only. EnemyAttack loops while the enemyAttack flag is true and calls
        /// attackEvent at 0.5 s of each cycle. That is the midpoint of the 1 s clip, and 0.5 of the
        /// gunner's 0.8 s clip.
        /// </summary>
        static AnimatorController EnemyController(string attackEvent, float attackLength)
        {
            var l = new AnimatorLayer { defaultState = "EnemyMove" };
            l.states.Add(State("EnemyMove", 1, true));
            var attack = State("EnemyAttack", attackLength, true, (0.5f, attackEvent));
            attack.when["enemyAttack"] = true;
            l.states.Add(attack);
            l.states.Add(State("EnemyHit", 0.3f, false));
            var c = new AnimatorController();
            c.layers.Add(l);
            return c;
        }

        /// <summary>
        /// Gives the owner a HealthBar child with a Fill sprite under it. Enemies and the civilian
        /// use this; mission props in Scenes.Breakable build their own bar without a sprite.
        /// </summary>
        static Transform HealthBar(GameObject owner)
        {
            var bar = Obj("HealthBar", owner.transform);
            Add<SpriteRenderer>(Obj("Fill", bar.transform));
            return bar.transform;
        }

        /// <summary>
        /// Builds the whole player hierarchy. The index changes only the name, so Player0 to
        /// Player6 have the same structure. PistolPose, RiflePose, NetworkHealth and AttackFace
        /// start inactive. The dagger hitbox sits under PistolPose, so it can only be active in the
        /// hierarchy while that pose is.
        /// </summary>
        static GameObject Player(int index)
        {
            var go = Obj("Player" + index);
            go.tag = "Player";
            var player = Add<Player>(go);
            Add<Animator>(go).controller = PlayerController();
            var ph = Add<PlayerHealth>(go);
            Add<PhotonView>(go);
            Box(go, 1, 2, false);
            var t = go.transform;
            Add<SpriteRenderer>(Obj("CalmFace", t));
            Add<SpriteRenderer>(Obj("Body", t));
            var pistolPose = Obj("PistolPose", t, false);
            var daggerObj = Obj("Dagger", pistolPose.transform, false);
            // The dagger trigger is put on IgnoreRaycast, so raycasts pass through it.
            daggerObj.layer = IgnoreRaycast;
            Box(daggerObj, 1.2f, 1.2f, true, 0.7f);
            // The dagger object carries its own DaggerAttack with the dagger sound, separate from
            // the Player component on the root.
            Add<DaggerAttack>(daggerObj).bottomSound = Art.Clip("dagger");
            var pistol = Obj("Pistol", pistolPose.transform);
            var pistolGun = Obj("Gun", pistol.transform);
            Add<SpriteRenderer>(pistolGun);
            var pistolFlash = Obj("Flash", pistolGun.transform);
            // Both muzzle flash sprites start disabled, each paired with a LineRenderer on the
            // same object.
            Add<SpriteRenderer>(pistolFlash).enabled = false;
            Add<LineRenderer>(pistolFlash);
            var riflePose = Obj("RiflePose", t, false);
            var rifleGun = Obj("Gun", riflePose.transform);
            Add<SpriteRenderer>(rifleGun);
            var rifleFlash = Obj("Flash", rifleGun.transform);
            Add<SpriteRenderer>(rifleFlash).enabled = false;
            Add<LineRenderer>(rifleFlash);
            var muzzle = Obj("Muzzle", t);
            muzzle.transform.localPosition = new Vector3(0.8f, 0.2f, 0);
            // This name-and-health display for network play starts hidden. Its transform is handed
            // to PlayerHealth.networkHealtbar below.
            var net = Obj("NetworkHealth", t, false);
            Add<SpriteRenderer>(Obj("Bar", net.transform));
            Add<SpriteRenderer>(Obj("Back", net.transform));
            Add<TextMesh>(Obj("Name", net.transform));
            var effects = Obj("Effects", t);
            player.rifleParticle = Add<ParticleSystem>(Obj("RifleParticle", effects.transform));
            player.pistolParticle = Add<ParticleSystem>(Obj("PistolParticle", effects.transform));
            Add<SpriteRenderer>(Obj("AttackFace", t, false));
            // The Muzzle point, at 0.8 ahead and 0.2 up, is handed to Player as BulletExplod.
            player.BulletExplod = muzzle.transform;
            player.coltSound = Art.Clip("colt");
            player.rifleSound = Art.Clip("rifle");
            ph.networkHealtbar = net.transform;
            return go;
        }

        /// <summary>
        /// Enemies are trigger boxes tagged Enemy on the Shootable layer. Gunners get seven
        /// inactive Bullet objects and a shoot particle. The dagger enemy and the boss instead get
        /// a Knife trigger, which is wired to EnemyAttack.coliderKnife.
        /// </summary>
        static GameObject Enemy(string name, EnemyAttack.EnemyType type, float health, float range, float speed, string attackEvent)
        {
            var go = Obj(name);
            go.tag = "Enemy";
            go.layer = Shootable;
            var attack = Add<EnemyAttack>(go);
            attack.enemyType = type;
            attack.detectRange = range;
            var eh = Add<EnemyHealth>(go);
            eh.fullHealth = health;
            Add<EnemyMovement>(go).speed = speed;
            // The attack clip length follows the enemy type: 0.8 s for gunners and 1 s otherwise.
            Add<Animator>(go).controller = EnemyController(attackEvent, type == EnemyAttack.EnemyType.Gunner ? 0.8f : 1f);
            Add<PhotonView>(go);
            Box(go, 1, 2, true);
            HealthBar(go);
            if (type == EnemyAttack.EnemyType.Gunner)
            {
                var hollow = Obj("Bullets", go.transform);
                // Seven bullets are created up front, inactive, under one Bullets parent. Each is
                // a 0.3 trigger on IgnoreRaycast.
                for (int i = 0; i < 7; i++)
                {
                    var b = Obj("Bullet", hollow.transform, false);
                    b.layer = IgnoreRaycast;
                    Box(b, 0.3f, 0.3f, true);
                    Add<Bullet>(b);
                }
                attack.shootParticle = Add<ParticleSystem>(Obj("ShootParticle", go.transform));
            }
            else
            {
                var knife = Obj("Knife", go.transform);
                knife.layer = IgnoreRaycast;
                attack.coliderKnife = Box(knife, 0.6f, 0.8f, true, 0.6f);
            }
            return go;
        }

        /// <summary>
        /// Pickups differ only in name and ItemType. Each is a 0.6 by 0.6 trigger tagged Item on
        /// IgnoreRaycast, with the same pickup sound.
        /// </summary>
        static GameObject Pickup(string name, ItemType type)
        {
            var go = Obj(name);
            go.tag = "Item";
            go.layer = IgnoreRaycast;
            Box(go, 0.6f, 0.6f, true);
            var use = Add<ItemUse>(go);
            use.itemType = type;
            use.itemSound = Art.Clip("pickup");
            return go;
        }

        static void Register(GameObject prefab) => Host.RegisterPrefab(prefab);

        /// <summary>
        /// All prefabs are made inside the callback passed to Host.Asset, and the callback returns
        /// the GameController object. Scenes.RegisterAll calls Build before registering any scene.
        /// </summary>
        public static void Build()
        {
            Host.Asset(() =>
            {
                players = new GameObject[7];
                // Seven players, one for each face sprite and each character card in Scenes.
                for (int i = 0; i < 7; i++) Register(players[i] = Player(i));
                Register(dagger = Enemy("EnemyDagger", EnemyAttack.EnemyType.Dagger, 100, 1.2f, 1.5f, "DaggerAttack"));
                Register(gunner = Enemy("EnemyGunner", EnemyAttack.EnemyType.Gunner, 100, 6f, 1.2f, "GunAttack"));
                // The boss reuses the dagger attack event with ten times the dagger's health (1000
                // against 100). It is then scaled by 1.5 in x and y.
                Register(boss = Enemy("EnemyBoss", EnemyAttack.EnemyType.Boss, 1000, 1.6f, 1f, "DaggerAttack"));
                boss.transform.localScale = new Vector3(1.5f, 1.5f, 1);

                // The civilian gets a solid 1 by 2 box like a player and a health bar like an
                // enemy.
                civilian = Obj("Civilian");
                civilian.tag = "Civilian";
                Box(civilian, 1, 2, false);
                HealthBar(civilian);
                Add<CivilianBehaviour>(civilian);
                Add<PhotonView>(civilian);
                Register(civilian);

                coin = Obj("Coin");
                coin.tag = "Coin";
                coin.layer = IgnoreRaycast;
                // The coin's trigger is a default-sized circle; only the pickups and characters
                // get explicit box sizes.
                Add<CircleCollider2D>(coin).isTrigger = true;
                Add<CoinStuff>(coin).coinSound = Art.Clip("coin");
                Register(coin);

                Register(magazine = Pickup("Magazine", ItemType.Magazine));
                Register(health = Pickup("Health", ItemType.Health));
                Register(fullMagazine = Pickup("FullMagazine", ItemType.FullMagazine));
                Register(armor = Pickup("Armor", ItemType.Armor));
                Register(magnet = Pickup("Magnet", ItemType.Magnet));

                // Setup is also called on the menu scene's own GameController in
                // Scenes.PersistentManagers. EditorTestGame receives this prefab instead.
                gameController = Obj("GameController");
                Setup(Add<GameController>(gameController));
                return gameController;
            });
        }

        /// <summary>The inspector data of the GameController.</summary>
        public static void Setup(GameController gc)
        {
            // These are the values the inspector would hold. Both GameController objects (the
            // prefab and the one in the menu scene) get the same settings.
            gc.gameType = GameType.General;
            gc.marketType = MarketType.bazaar;
            gc.inputType = INPUTTYPE.JOYSTICK;
            gc.startPosition = Vector3.zero;
            gc.backgroundSound1 = Art.Clip("background1");
            gc.backGroundSound2 = Art.Clip("background2");
            gc.backGroundSoundBoss = Art.Clip("boss");
            gc.endMissionSound = Art.Clip("endMission");
        }
    }
}
