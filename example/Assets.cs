// The project's authored assets, as a designer makes them in the editor: placeholder art, animation
// clips with their events, the characters' animator controller and its per-loadout overrides,
// loadouts, abilities, a disguise, palettes, audio events, hitbox frame data and an enemy movelist.
using System;
using System.Reflection;
using ElroMex;
using UnityEngine;
using static ElroMex.HitboxManager;

namespace Example
{
    /// <summary>
    /// Builds every shared asset in memory and keeps it in public static fields that the prefab
    /// builders read. Build must run first and in its own order: the audio events come before the
    /// clips whose events carry them, and BuildCharacterController comes before BuildLoadoutClips,
    /// because every override controller wraps CharacterController. One animator controller serves
    /// all characters, and each loadout's override controller swaps clips by their base name.
    /// Hitbox rows in CharacterFrames point by index into the frame data objects from
    /// BuildFrameData. Loadout, FootmanIdentity and CharacterFrames are called later by the prefab
    /// code, once Build has filled the fields they read.
    /// </summary>
    public static class Assets
    {
        /// <summary>
        /// Every placeholder sprite is cut from this 1x1 texture, so it stays null until Build runs
        /// and Sprite cannot be used before then.
        /// </summary>
        public static Texture2D Blank;
        public static AnimatorController CharacterController, EffectController, BellController, HudController, AbsorbController;
        public static AnimatorOverrideController PrisonerOverride, MonsterOverride, FootmanIdleOverride, FootmanCombatOverride, FootmanDisguiseOverride;
        public static AnimationClip PrisonerStalk, MonsterStalk, DisguiseMorph;
        public static AbilityData Absorb, Disguise, Throw, Howl;
        public static AbilityData Summon;
        public static SpritePalette PlayerPalette, FootmanPalette;
        public static FMODAudioEvent Footsteps, SwordSwing, SwordHit;
        /// <summary>
        /// Typed only as ScriptableObject because FrameObject reaches their real type by
        /// reflection; entry order matters, since hitbox rows select entries by index.
        /// </summary>
        public static ScriptableObject PlayerHits, FootmanHits;
        public static MovelistData FootmanMoves;

        /// <summary>The events most clips share: movement and actions freed or locked, buffered inputs cleared.</summary>
        static readonly AnimationEvent Free = Ev(0, "EnableBoth"), Locked = Ev(0, "DisableBoth"), Clear = Ev(0, "EVENT_CLEAR_INPUTS");

        /// <summary>A blank placeholder sprite (missing art): 1x1 texture, pivot at the feet.</summary>
        public static Sprite Sprite(string name)
        {
            // The rect covers the whole 1x1 texture, and the pivot (0.5, 0) sits at the bottom
            // centre. At 32 pixels per unit, each placeholder is 1/32 of a unit wide.
            Sprite s = UnityEngine.Sprite.Create(Blank, new Rect(Vector2.zero, new Vector2(1, 1)), new Vector2(0.5f, 0f), 32);
            s.name = name;
            return s;
        }

        /// <summary>An animation event at a clip time; arg is its int, float or object parameter.</summary>
        public static AnimationEvent Ev(float time, string function, object arg = null)
        {
            // The time is in seconds of clip time, not normalized; Ev(0.3f, ...) on a 0.6 s clip
            // fires halfway through.
            AnimationEvent e = new AnimationEvent { time = time, functionName = function };
            // The type tests set exactly one parameter. Any other argument type sets nothing, for
            // example null, a string, or a double literal written without the f suffix. Ev(0.2f,
            // "EVENT_SHAKE_CAMERA", 1) sets intParameter to 1.
            if (arg is int i) e.intParameter = i;
            else if (arg is float f) e.floatParameter = f;
            else if (arg is UnityEngine.Object o) e.objectReferenceParameter = o;
            return e;
        }

        /// <summary>
        /// Events are added in argument order. Free, Locked and Clear are one instance each and are
        /// handed to many clips.
        /// </summary>
        public static AnimationClip Clip(string name, float length, params AnimationEvent[] events)
        {
            AnimationClip clip = new AnimationClip(name, length);
            foreach (AnimationEvent e in events) clip.AddEvent(e);
            return clip;
        }

        /// <summary>A pixel point (sprite space, y down) packed as projectile events take it: x low, y high.</summary>
        static int Pixel(int x, int y) { return (x & 0xFFFF) | (y << 16); }

        /// <summary>
        /// Wraps CharacterController, so it needs BuildCharacterController to have run. Each pair
        /// replaces a base clip by its name, and any base clip that is not named keeps playing
        /// unchanged.
        /// </summary>
        static AnimatorOverrideController Override(string name, params (string original, AnimationClip clip)[] clips)
        {
            AnimatorOverrideController o = new AnimatorOverrideController(CharacterController) { name = name };
            foreach ((string original, AnimationClip clip) in clips) o[original] = clip;
            return o;
        }

        /// <summary>
        /// Creates the asset in memory with CreateInstance and gives it a name; nothing here writes
        /// it to disk.
        /// </summary>
        static T Asset<T>(string name) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        /// <summary>
        /// The audio events are made before the three builders below, because Swing and the loadout
        /// clips put SwordSwing, SwordHit and Footsteps into their events.
        /// </summary>
        public static void Build()
        {
            Blank = new Texture2D(1, 1) { name = "Blank" };
            PlayerPalette = Asset<SpritePalette>("Prisoner Palette");
            PlayerPalette.Colors = new[] { Color.white, new Color(0.5f, 0.5f, 0.5f, 1f) };
            FootmanPalette = Asset<SpritePalette>("Footman Palette");
            FootmanPalette.Colors = new[] { Color.white, new Color(1f, 0f, 0f, 1f) };
            Footsteps = Asset<FMODAudioEvent>("Footsteps");
            // Only footsteps set an alert range (a static range of 8) and a dynamic parameter
            // list; the sword events leave both at their defaults.
            Footsteps.fmodParameters = new FMODAudioEvent.Data { eventName = "event:/Player/Footstep", alertType = FMODAudioEvent.Data.AlertSourceType.STATIC_RANGE, staticAlertRange = 8, dynamicParameters = new[] { "cID" } };
            SwordSwing = Asset<FMODAudioEvent>("Sword Swing");
            SwordSwing.fmodParameters = new FMODAudioEvent.Data { eventName = "event:/Combat/Sword_Swing" };
            SwordHit = Asset<FMODAudioEvent>("Sword Hit");
            SwordHit.fmodParameters = new FMODAudioEvent.Data { eventName = "event:/Combat/Sword_Hit", attached = true };

            // This order is required: overrides are built on CharacterController, and
            // BuildFrameData must finish before CharacterFrames is used by the prefabs.
            BuildCharacterController();
            BuildLoadoutClips();
            BuildFrameData();

            EffectController = new AnimatorController("Effect");
            // EndOfAnim fires at 0.5 s, the clip's last moment, and the state is marked hold like
            // Die.
            EffectController.AddState("Play", Clip("FX_Play", 0.5f, Ev(0.5f, "EndOfAnim"))).hold = true;
            AbsorbController = new AnimatorController("Absorb");
            // InvokeAction fires at 0.4 s, before EndOfAnim at 0.6 s, so the action runs before
            // the end-of-animation event.
            AbsorbController.AddState("Absorb", Clip("FX_Absorb", 0.6f, Ev(0.4f, "InvokeAction"), Ev(0.6f, "EndOfAnim"))).hold = true;
            BellController = new AnimatorController("Bell");
            BellController.AddState("Still", Clip("Bell_Still", 1f), true);
            BellController.AddState("Ring", Clip("Bell_Ring", 1.5f, Ev(0.2f, "PlaySound_1")));
            // Ring is entered from any state on "trigger". Because the transition cannot go to
            // itself, a trigger while ringing does not restart the ring.
            BellController.AddAnyStateTransition("Ring", "trigger").canTransitionToSelf = false;
            HudController = new AnimatorController("HUD");
            HudController.AddParameter("ready", AnimatorControllerParameterType.Bool);
            HudController.AddState("Human", Clip("HUD_Human", 1f), true);
            // Transform plays once and then moves on to the looping Human state; the "transform"
            // trigger below is the only way in.
            HudController.AddState("Transform", Clip("HUD_Transform", 1f)).Next("Human");
            HudController.AddAnyStateTransition("Transform", "transform").canTransitionToSelf = false;
        }

        /// <summary>
        /// One controller for every character (the loadouts' overrides swap its clips): locomotion, jump and
        /// ledge, ladder, a three-hit combo, heavy attack, dodge, guard, stagger and knockback reactions,
        /// death, the loadout (transform) sub-state machine and the specials sub-state machine.
        /// </summary>
        static void BuildCharacterController()
        {
            // The local c and CharacterController are the same object.
            AnimatorController c = CharacterController = new AnimatorController("Character");
            // Every state built through S multiplies its speed by this parameter, so its default
            // of 1 means normal speed, and 0 would freeze every clip.
            c.AddParameter("playbackspeed", AnimatorControllerParameterType.Float, 1);
            foreach (string f in new[] { "xVelocity", "xMirror", "yVelocity", "yKnockDot" }) c.AddParameter(f, AnimatorControllerParameterType.Float);
            // The default of 3 opens both combo gates below (>1 and >2). With a value of 2 the
            // chain reaches Attack 2 but not Attack 3.
            c.AddParameter("combocount", AnimatorControllerParameterType.Int, 3);
            foreach (string b in new[] { "shuffle", "mirror", "candodge", "canblock", "guarding", "climbing", "ledge", "cancel", "atkcancel", "upaction", "held" })
                c.AddParameter(b, AnimatorControllerParameterType.Bool);
            // Grounded starts true so the locomotion states don't take their "grounded IfNot"
            // transition to Fall on the first frame.
            c.AddParameter("grounded", AnimatorControllerParameterType.Bool, 1);

            // The local helper gives each state the shared speed parameter, an optional automatic
            // next state (null means none) and an optional sub-state machine.
            AnimatorState S(string name, AnimationClip clip, bool loop = false, string next = null, string sub = null)
            {
                AnimatorState s = c.AddState(name, clip, loop, sub);
                s.speedParameter = "playbackspeed";
                s.next = next;
                return s;
            }
            S("Idle", Clip("Hunter_Sword_Idle", 1f, Free), true);
            S("Run", Clip("Hunter_Sword_Run", 0.6f, Free, Ev(0.3f, "PlayFootstep")), true);
            S("Shuffle", Clip("Hunter_Sword_Shuffle", 0.8f, Free), true);
            // Jump fires EVENT_JUMP at 0.02 s, and when its 0.2 s clip ends it passes to the
            // looping Fall.
            S("Jump", Clip("Hunter_Sword_Jump", 0.2f, Ev(0.02f, "EVENT_JUMP")), false, "Fall");
            S("Fall", Clip("Hunter_Sword_Fall", 0.5f), true);
            S("Ledge", Clip("Hunter_Ledge_Hang", 1f), true);
            S("Ledge Climb", Clip("Hunter_Ledge_Climb", 0.3f, Ev(0.02f, "EVENT_LEDGE_CLIMB"), Ev(0.05f, "EVENT_PROJECTILE_FORCE")));
            S("Climb", Clip("Hunter_Ladder_Climb", 0.6f), true);
            // The attack clip template takes the length and hit time in seconds. For Attack 1
            // (0.45, 0.14) it gives: clear and lock at 0, swing sound at 0.07, on-hit audio at
            // 0.14, hitstop at 0.19, freed again at 0.45. Extra events are added after these.
            AnimationClip Swing(string name, float length, float hit, params AnimationEvent[] more)
            {
                AnimationClip clip = Clip(name, length, Clear, Locked, Ev(hit * 0.5f, "EVENT_PLAY_AUDIO", SwordSwing), Ev(hit, "_EVENT_SET_ONHIT_AUDIO", SwordHit),
                    Ev(hit + 0.05f, "EVENT_HITSTOP_TRIGGER"), Ev(length, "EnableBoth"));
                foreach (AnimationEvent e in more) clip.AddEvent(e);
                return clip;
            }
            S("Attack 1", Swing("Hunter_Sword_Attack1", 0.45f, 0.14f));
            S("Attack 2", Swing("Hunter_Sword_Attack2", 0.45f, 0.14f));
            S("Attack 3", Swing("Hunter_Sword_Attack3", 0.6f, 0.2f, Ev(0.2f, "EVENT_SHAKE_CAMERA", 1)));
            // Super poise is switched on with int 1 at 0.1 s and off with int 0 at 0.7 s, covering
            // the 0.36 s hit.
            S("Heavy Attack", Swing("Hunter_Sword_Heavy", 0.8f, 0.36f, Ev(0.1f, "EVENT_SUPER_POISE", 1), Ev(0.7f, "EVENT_SUPER_POISE", 0)));
            // Collisions are off from 0 to 0.35 s, and the cancel window runs from 0.1 to 0.3 s,
            // inside that span.
            S("Dodge", Clip("Hunter_Sword_Dodge", 0.4f, Clear, Ev(0, "EVENT_SPEND_STAMINA"), Ev(0, "EVENT_DISABLE_COLLISIONS"), Ev(0, "BlockDirection"),
                Ev(0.02f, "EVENT_FORCE_JOYSTICK_INPUT"), Ev(0.1f, "EVENT_CANCEL_WINDOW_START"), Ev(0.3f, "EVENT_CANCEL_WINDOW_END"),
                Ev(0.35f, "EVENT_ENABLE_COLLISIONS"), Ev(0.4f, "EnableDirection")));
            // Guard Start lasts 0.1 s and then holds in Guard Idle; Guard End gives movement back
            // at its last moment.
            S("Guard Start", Clip("Hunter_Guard_Start", 0.1f, Ev(0, "EVENT_DISABLE_MOVE")), false, "Guard Idle");
            S("Guard Idle", Clip("Hunter_Guard_Idle", 1f), true);
            S("Guard Hit", Clip("Hunter_Guard_Hit", 0.25f), false, "Guard Idle");
            S("Guard End", Clip("Hunter_Guard_End", 0.1f, Ev(0.1f, "EnableMovement")));
            S("Stagger", Clip("Footman_Combat_Stagger", 0.4f, Clear, Locked));
            S("Stagger2", Clip("Footman_Combat_Stagger2", 0.5f, Clear, Locked));
            // Knockback loops until the grounded transition below moves it to Knockback Land.
            S("Knockback", Clip("Hunter_Knockback", 0.5f, Clear, Locked), true);
            // Knockdown fires at 0, and recovery fires at 0.7 of the 0.8 s clip.
            S("Knockback Land", Clip("Hunter_Knockback_Land", 0.8f, Ev(0, "EVENT_KNOCKDOWN"), Ev(0.7f, "EVENT_RECOVER")));
            // The dead variant has no recover event and holds on its last frame.
            S("Knockback Land Dead", Clip("Hunter_Knockback_Land_Dead", 0.8f, Ev(0, "EVENT_KNOCKDOWN"))).hold = true;
            S("Die", Clip("Hunter_Die", 0.6f, Clear, Locked)).hold = true;
            // Transform sits in the Loadout sub-machine and returns to Idle when it ends.
            S("Transform", Clip("Placeholder_Transform", 0.6f, Clear, Locked), false, "Idle", "Loadout");
            S("Special Intro", Clip("Placeholder_Special_Intro", 0.3f), false, null, "Specials");
            // Clip names are built by appending k to "Placeholder_Special_0", which gives _01 to
            // _08; the pattern holds only while k stays a single digit.
            for (int k = 1; k <= 8; k++) S("Special " + k, Clip("Placeholder_Special_0" + k, 0.5f), false, null, "Specials");
            S("Special Velocity", Clip("Placeholder_Special_Velocity", 0.5f), false, null, "Specials");
            S("Special Outro", Clip("Placeholder_Special_Outro", 0.5f), false, null, "Specials");

            // Loadout exit swaps the loadout; the specials machine buffers casts; every state exit clears the cancel flags.
            CharacterAnimatorBehavior loadout = ScriptableObject.CreateInstance<CharacterAnimatorBehavior>();
            // One behaviour instance is registered twice: on the root machine (null) and on the
            // Loadout sub-machine.
            c.AddStateMachineBehaviour(null, loadout);
            c.AddStateMachineBehaviour("Loadout", loadout);
            c.AddStateMachineBehaviour("Specials", ScriptableObject.CreateInstance<SpecialsAnimatorBehaviour>());

            // The lookup goes by the exact state name, so these names must match the ones passed
            // to S.
            AnimatorState St(string name) { return c.FindState(name); }
            // Hit reactions come before death, so a killing blow that also staggers ends in Die (which holds).
            c.AddAnyStateTransition("Knockback", "knockback").canTransitionToSelf = false;
            c.AddAnyStateTransition("Stagger", "stagger");
            c.AddAnyStateTransition("Stagger2", "stagger2");
            // Die cannot re-enter itself, so a second "die" trigger does not restart it.
            c.AddAnyStateTransition("Die", "die").canTransitionToSelf = false;
            // Climb has a bool condition and no trigger. Blocking the self-transition stops it
            // from re-entering on every frame while "climbing" stays true.
            c.AddAnyStateTransition("Climb").When("climbing", AnimatorConditionMode.If).canTransitionToSelf = false;
            // Run is entered above 0.1 and Idle below 0.1. At exactly 0.1 neither transition
            // fires, so the state does not change.
            St("Idle").AddTransition("Run").When("xVelocity", AnimatorConditionMode.Greater, 0.1f);
            St("Run").AddTransition("Idle").When("xVelocity", AnimatorConditionMode.Less, 0.1f);
            St("Idle").AddTransition("Special Outro", "specialoutro");
            // Idle, Run and Shuffle share the same set of exits.
            foreach (string loco in new[] { "Idle", "Run", "Shuffle" })
            {
                AnimatorState s = St(loco);
                // Idle and Run enter Shuffle while "shuffle" is set; Shuffle goes back to Idle
                // when it clears.
                if (loco != "Shuffle") s.AddTransition("Shuffle").When("shuffle", AnimatorConditionMode.If);
                else s.AddTransition("Idle").When("shuffle", AnimatorConditionMode.IfNot);
                s.AddTransition("Fall").When("grounded", AnimatorConditionMode.IfNot);
                s.AddTransition("Jump", "jump");
                s.AddTransition("Attack 1", "attack");
                s.AddTransition("Heavy Attack", "heavyattack");
                // The dodge trigger only works while "candodge" is set.
                s.AddTransition("Dodge", "dodge").When("candodge", AnimatorConditionMode.If);
                s.AddTransition("Guard Start").When("guarding", AnimatorConditionMode.If);
                s.AddTransition("Transform", "loadout");
                s.AddTransition("Special Intro", "specialintro");
                s.AddTransition("Special Velocity", "specialvelocity");
                for (int k = 1; k <= 8; k++) s.AddTransition("Special " + k, "special" + k);
            }
            // From Special Intro, each trigger specialk starts Special k. Special k leaves for the
            // Outro on specialoutro only after ExitTime(1), once its clip has fully played.
            for (int k = 1; k <= 8; k++)
            {
                St("Special Intro").AddTransition("Special " + k, "special" + k);
                St("Special " + k).AddTransition("Special Outro", "specialoutro").ExitTime(1);
            }
            St("Fall").AddTransition("Idle").When("grounded", AnimatorConditionMode.If);
            St("Fall").AddTransition("Ledge").When("ledge", AnimatorConditionMode.If);
            St("Ledge").AddTransition("Ledge Climb").When("upaction", AnimatorConditionMode.If);
            St("Ledge").AddTransition("Fall").When("ledge", AnimatorConditionMode.IfNot);
            St("Climb").AddTransition("Idle").When("climbing", AnimatorConditionMode.IfNot);
            // The attack trigger chains to the next hit only after half the clip (exit time 0.5)
            // and only while combocount allows it. Attack 3 has no onward transition here.
            St("Attack 1").AddTransition("Attack 2", "attack").When("combocount", AnimatorConditionMode.Greater, 1).ExitTime(0.5f);
            St("Attack 2").AddTransition("Attack 3", "attack").When("combocount", AnimatorConditionMode.Greater, 2).ExitTime(0.5f);
            // A dodge can turn into a jump only while the "cancel" flag is set.
            St("Dodge").AddTransition("Jump", "jump").When("cancel", AnimatorConditionMode.If);
            St("Guard Idle").AddTransition("Guard Hit", "guardhit");
            St("Guard Start").AddTransition("Guard Hit", "guardhit");
            St("Guard Idle").AddTransition("Guard End").When("guarding", AnimatorConditionMode.IfNot);
            St("Knockback").AddTransition("Knockback Land").When("grounded", AnimatorConditionMode.If);
        }

        /// <summary>The loadouts' own clips, their overrides, the abilities and the footman disguise.</summary>
        static void BuildLoadoutClips()
        {
            // The prisoner's running is heard by guards (an alerting sound); stalking is silent.
            AnimationClip prisonerRun = Clip("Prisoner_Run", 0.6f, Free, Ev(0.3f, "PlayFootstep"), Ev(0.3f, "EVENT_PLAY_AUDIO", Footsteps));
            // The two stalk clips are not overrides: they are passed as the loadouts' alternate
            // run clip and as the player's stalk animations.
            PrisonerStalk = Clip("Prisoner_Stalk", 0.8f, Free);
            MonsterStalk = Clip("Monster_Stalk", 0.8f, Free);
            // The prisoner's heavy strikes twice when the first blow lands (the cancel entry replays the swing).
            PrisonerOverride = Override("Prisoner", ("Hunter_Sword_Run", prisonerRun),
                ("Hunter_Sword_Heavy", Clip("Prisoner_Heavy", 0.8f, Clear, Locked, Ev(0.1f, "EVENT_SUPER_POISE", 1), Ev(0.2f, "EVENT_PLAY_AUDIO", SwordSwing),
                    Ev(0.3f, "EVENT_ATK_CANCEL_START"), Ev(0.36f, "_EVENT_SET_ONHIT_AUDIO", SwordHit), Ev(0.41f, "EVENT_HITSTOP_TRIGGER"), Ev(0.55f, "EVENT_ATK_CANCEL_ENTRY", 0.45f),
                    Ev(0.65f, "EVENT_ATK_CANCEL_END"), Ev(0.7f, "EVENT_SUPER_POISE", 0), Ev(0.8f, "EnableBoth"))),
                ("Placeholder_Transform", Clip("Prisoner_Transform", 0.6f, Clear, Locked, Ev(0.3f, "EVENT_TRANSFORM_HUD"))));
            // The monster's heavy attack has no swing or on-hit audio; hitstop and a strength-2
            // camera shake both fire at 0.4 s.
            MonsterOverride = Override("Monster", ("Hunter_Sword_Run", Clip("Monster_Run", 0.5f, Free, Ev(0.25f, "EVENT_PLAY_AUDIO", Footsteps))),
                ("Placeholder_Transform", Clip("Monster_Transform", 0.6f, Clear, Locked, Ev(0.3f, "EVENT_TRANSFORM_HUD"))),
                ("Hunter_Sword_Heavy", Clip("Monster_Heavy", 0.8f, Clear, Locked, Ev(0.1f, "EVENT_SUPER_POISE", 1),
                    Ev(0.4f, "EVENT_HITSTOP_TRIGGER"), Ev(0.4f, "EVENT_SHAKE_CAMERA", 2), Ev(0.7f, "EVENT_SUPER_POISE", 0), Ev(0.8f, "EnableBoth"))));
            // Each footman stance replaces the Transform clip with its own clip (Draw from idle,
            // Sheathe from combat). The loadout trigger then plays the stance change.
            FootmanIdleOverride = Override("Footman Idle", ("Hunter_Sword_Run", Clip("Footman_Walk", 0.8f, Free, Ev(0.4f, "PlayFootstep"))),
                ("Placeholder_Transform", Clip("Footman_Draw", 0.4f, Locked)));
            FootmanCombatOverride = Override("Footman Combat", ("Placeholder_Transform", Clip("Footman_Sheathe", 0.4f, Locked)));
            // The disguise only changes the run clip; everything else plays the base character
            // clips.
            FootmanDisguiseOverride = Override("Footman Disguise", ("Hunter_Sword_Run", Clip("Footman_Disguised_Walk", 0.8f, Free)));
            // This morph clip is handed to the disguise config as its MorphAnimation.
            DisguiseMorph = Clip("Disguise_Morph", 0.5f, Locked);

            Absorb = Ability("Absorb", Clip("Prisoner_Absorb", 0.6f, Locked, Ev(0.3f, "EVENT_ABSORB_BODY")));
            Disguise = Ability("Disguise", Clip("Prisoner_Disguise", 0.5f, Locked, Ev(0.25f, "EVENT_SET_DISGUISE")));
            // Disguise can only be cast under the NEED_DISGUISE condition.
            Disguise.CastConditions = AbilityData.Conditions.NEED_DISGUISE;
            // The rock event needs both an int and a float parameter, so they are set directly
            // instead of through Ev, which fills only one.
            AnimationEvent rock = Ev(0.2f, "EVENT_PROJECTILE_1");
            // Pixel(16, -48) = 16 | (-48 << 16) = 16 | -3145728 = -3145712. The low 16 bits hold
            // x, and the sign of y is kept in the high bits.
            rock.intParameter = Pixel(16, -48);
            // Pixel(48, -56) = -3669968. It is stored as a float, and it stays exact because its
            // magnitude is below 2^24.
            rock.floatParameter = Pixel(48, -56);
            Throw = Ability("Throw", Clip("Prisoner_Throw", 0.5f, Locked, Ev(0.15f, "_EVENT_SET_ONHIT_AUDIO", SwordHit), rock));
            Howl = Ability("Howl", Clip("Monster_Howl", 0.8f, Locked, Ev(0.1f, "EVENT_SUPER_POISE", 1), Ev(0.3f, "EVENT_SHAKE_CAMERA", 2), Ev(0.6f, "EVENT_SUPER_POISE", 0)));
            // Two or three minions at once (its SpawnObject is the minion prefab).
            Summon = Ability("Summon", Clip("Monster_Summon", 0.5f, Locked));
            // The SpawnObject is not set here; Prefabs.Register assigns the minion prefab after
            // building it.
            Summon.SpawnOnCast = true;
            Summon.SpawnDistance = 2;
            Summon.MinSpawnCount = 2;
            Summon.MaxSpawnCount = 4;
        }

        /// <summary>
        /// The display name is always the same as the asset name.
        /// </summary>
        static AbilityData Ability(string name, AnimationClip animation)
        {
            AbilityData a = Asset<AbilityData>(name);
            a.DisplayName = name;
            a.Animation = animation;
            return a;
        }

        /// <summary>
        /// Every loadout gets a 1x2 body and a falling gravity multiplier of 1; the rest comes from
        /// the arguments. With no projectiles given, Projectiles is an empty array.
        /// </summary>
        public static LoadoutData Loadout(string name, AnimatorOverrideController animator, AnimationClip altRun, Vector2 capsuleOffset, int combo, float combatSize, bool block, bool dodge, params Projectile[] projectiles)
        {
            LoadoutData l = Asset<LoadoutData>(name);
            l.AnimatorOverride = animator;
            l.AltRunAnimation = altRun;
            l.Projectiles = projectiles;
            l.BodySize = new Vector2(1, 2);
            l.CapsuleOffset = capsuleOffset;
            l.BasicComboLength = combo;
            l.CombatSize = combatSize;
            l.FallingGravityMultiplier = 1;
            l.CanBlock = block;
            l.CanDodge = dodge;
            return l;
        }

        /// <summary>
        /// Each call creates a new identity and a new "Footman Disguise" loadout: combo 2, combat
        /// size 0.5, can block, cannot dodge. It reads FootmanDisguiseOverride, DisguiseMorph and
        /// FootmanPalette, so Build must have run first.
        /// </summary>
        public static DisguiseConfigData FootmanIdentity()
        {
            DisguiseConfigData d = Asset<DisguiseConfigData>("Footman Identity");
            d.Loadout = new[] { Loadout("Footman Disguise", FootmanDisguiseOverride, null, new Vector2(0, 1), 2, 0.5f, true, false) };
            d.MorphAnimation = DisguiseMorph;
            d.Palette = FootmanPalette;
            d.Team = TEAM.HUNTER;
            return d;
        }

        /// <summary>
        /// The force's y is 1.5 times its x, so Hit(4, 1, 3, 300) pushes by (300, 450). Every entry
        /// shares the same direction matrix and an apgain of 0.1.
        /// </summary>
        static InternalFrameData Hit(float damage, float strength, int fx, float force, AttackFlag flags = AttackFlag.NONE)
        {
            return new InternalFrameData
            {
                damage = damage, strength = strength, hitfxuid = fx, force = new Vector2(force, force * 1.5f),
                direction = new Matrix2x2 { x = new Vector2(1, 0.2f), y = new Vector2(1, 0.6f) }, attackflags = flags, apgain = 0.1f
            };
        }

        /// <summary>
        /// Looks up the frame object type by name in Character's assembly, builds it through the
        /// generic CreateInstance by reflection, and writes its data field with Designer.Set. If
        /// the type name is not found, GetType returns null and MakeGenericMethod throws.
        /// </summary>
        static ScriptableObject FrameObject(params InternalFrameData[] data)
        {
            Type type = typeof(Character).Assembly.GetType("ElroMex.InternalFrameObject");
            ScriptableObject so = (ScriptableObject)typeof(ScriptableObject).GetMethod("CreateInstance").MakeGenericMethod(type).Invoke(null, null);
            Designer.Set(so, "data", data);
            return so;
        }

        /// <summary>
        /// Entry positions are the indexes used by the hitbox rows in CharacterFrames. For example,
        /// Heavy Attack's HURT row uses index 2, which is the player's 6-damage guard-breaking hit.
        /// </summary>
        static void BuildFrameData()
        {
            // 0: light slash, 1: combo finisher (paralyzes), 2: heavy (breaks guards, kills an unaware victim from
            // behind), 3: the heavy's warning. The footman's heavy knocks back and pauses its own physics on a hit.
            PlayerHits = FrameObject(Hit(4, 1, 3, 300), Hit(5, 2, 3, 400, AttackFlag.PARALYZE),
                Hit(6, 2, 3, 400, AttackFlag.GUARD_BREAK | AttackFlag.CRITICAL_FROM_BEHIND), Hit(0, 0, 3, 0));
            // The footman's table has no fourth entry, because footmen build their frames with
            // warn false and never use index 3.
            FootmanHits = FrameObject(Hit(2, 1, 4, 300), Hit(3, 2, 4, 400), Hit(3, 4, 4, 500, AttackFlag.PAUSE_PHYSICS));
            FootmanMoves = new MovelistData(new[]
            {
                new AttackData(INPUTFLAG.BASICATTACK, 0f, 2.2f, 1.5f, 3f),
                new AttackData(INPUTFLAG.HEAVYATTACK, 0.5f, 2.5f, 3f, 5f)
            });
        }

        /// <summary>
        /// A character's hitbox table (HitboxManager.m_Frames): per animator state, the normalized time window, box
        /// type, size and offset (facing right, from the sprite's origin at body height y) and frame data index. Every
        /// character has the guard box and the attack boxes; the player's heavy attack first shows a DANGER box that
        /// enemies react to (dodge, guard or step back).
        /// </summary>
        public static Array CharacterFrames(ScriptableObject data, float y, bool warn)
        {
            // Each row is a state, a normalized start and end, a box type, width, height, x offset
            // and frame data index. Attack 3 uses index 1, the paralyzing finisher.
            var rows = new System.Collections.Generic.List<(string state, float start, float end, HitboxType type, float w, float h, float x, int index)>
            {
                ("Attack 1", 0.3f, 0.6f, HitboxType.HURT, 1.4f, 1.2f, 1.0f, 0),
                ("Attack 2", 0.3f, 0.6f, HitboxType.HURT, 1.4f, 1.2f, 1.0f, 0),
                ("Attack 3", 0.33f, 0.6f, HitboxType.HURT, 1.6f, 1.4f, 1.1f, 1),
                ("Heavy Attack", 0.45f, 0.62f, HitboxType.HURT, 1.8f, 1.6f, 1.2f, 2),
                ("Guard Start", 0f, 1f, HitboxType.GUARD, 0.5f, 2f, 1.35f, 0),
                ("Guard Idle", 0f, 1f, HitboxType.GUARD, 0.5f, 2f, 1.35f, 0),
                ("Guard Hit", 0f, 1f, HitboxType.GUARD, 0.5f, 2f, 1.35f, 0)
            };
            // The warning window (0.1 to 0.4) ends before the heavy attack's hit window begins at
            // 0.45.
            if (warn) rows.Add(("Heavy Attack", 0.1f, 0.4f, HitboxType.DANGER, 2.4f, 1.6f, 1.2f, 3));
            // FrameBox is a non-public nested type, so it is found and created by reflection, and
            // the result is returned as a plain Array of that type.
            Type boxType = typeof(HitboxManager).GetNestedType("FrameBox", BindingFlags.NonPublic);
            Array boxes = Array.CreateInstance(boxType, rows.Count);
            for (int i = 0; i < rows.Count; i++)
            {
                object box = Activator.CreateInstance(boxType, true);
                Designer.Set(box, "state", rows[i].state);
                Designer.Set(box, "start", rows[i].start);
                Designer.Set(box, "end", rows[i].end);
                Designer.Set(box, "type", rows[i].type);
                Designer.Set(box, "size", new Vector2(rows[i].w, rows[i].h));
                // Only x comes from the row; every box sits at the caller's body height y.
                Designer.Set(box, "offset", new Vector2(rows[i].x, y));
                // All boxes share one frame data object, and each box's index selects its entry.
                Designer.Set(box, "frames", data);
                Designer.Set(box, "index", rows[i].index);
                boxes.SetValue(box, i);
            }
            return boxes;
        }
    }
}
