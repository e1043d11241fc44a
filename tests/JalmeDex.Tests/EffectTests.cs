/*
 * Tests the battle's visual effects, the head-icon animation controller, the shader lights, the
 * Spine flip clip and the click listener against the engine host. Most tests first call Battle,
 * then drive time with EngineHost.Step for one frame or EngineHost.Run for a span, and assert on
 * positions, lifetimes or animation names. The lights, flip-clip and listener tests skip the
 * battle and build their objects directly. The time spans bracket each effect's own duration, for
 * example 0.45 then 0.1 seconds around a 0.5 second lifetime.
 */
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Xunit;

public class EffectTests
{
    /// <summary>
    /// Starts scene 2 with no field overrides, runs 2.1 seconds and returns ChessBox.instance as it
    /// stands then; tests that need overrides call Game.Start themselves.
    /// </summary>
    static ChessBox Battle()
    {
        Game.Start(2);
        EngineHost.Run(2.1f);
        return ChessBox.instance;
    }

    [Fact]
    public void CameraShakeOffsetsItsObjectsThenDiesOut()
    {
        Battle();
        GameObject rig = GameObject.Find("CameraRig");
        // Strength 3 for 0.3 seconds at frequency 10; after one frame the rig's x is expected
        // within 2.9 to 3, close to the full strength.
        GameObject.Find("ScreenShake").GetComponent<CameraShake>().ShakeCamera(new ScreenShakeConfig { frequency = 10f, strength = 3f, actionContinueTime = 0.3f });
        EngineHost.Step();
        Assert.InRange(rig.transform.position.x, 2.9f, 3f);
        // Half a second outlasts the 0.3 second shake, so the rig must be back at exactly x 0.
        EngineHost.Run(0.5f);
        Assert.Equal(0f, rig.transform.position.x);
    }

    [Fact]
    public void ExplodeEffectDestroysItsObjectWhenItsTimeRunsOut()
    {
        Battle();
        var go = new GameObject("boom");
        go.AddComponent<ExplodeEffect>().InitExplode(0.5f);
        // 0.45 seconds is short of the 0.5 second life given to InitExplode and 0.1 more passes
        // it; Unity's overloaded == makes a destroyed object compare equal to null.
        EngineHost.Run(0.45f);
        Assert.True(go != null);
        EngineHost.Run(0.1f);
        Assert.True(go == null);
    }

    [Fact]
    public void SphereBulletFliesToItsTargetAndCallsBackThere()
    {
        Battle();
        var go = new GameObject("bullet");
        Vector3? hit = null;
        go.AddComponent<SphereBullet>().Fire(Vector3.zero, new Vector3(0, 100, 0), p => hit = p);
        // Fire is expected to aim the bullet at once: forward from the origin to (0,100,0) is
        // straight up.
        Assert.True(Vector3.up == go.transform.forward);
        EngineHost.Step();
        EngineHost.Step();
        // After two frames the bullet has left the origin but not arrived, so the callback has not
        // run yet.
        Assert.Null(hit);
        Assert.True(go.transform.position.y > 0f);
        // The extra 0.2 seconds must bring it in, passing the exact target point to the callback
        // and destroying the bullet.
        EngineHost.Run(0.2f);
        Assert.True(new Vector3(0, 100, 0) == hit.Value);
        Assert.True(go == null);
    }

    [Fact]
    public void BackgroundsScrollAndFitTheCamera()
    {
        ChessBox box = Battle();
        Assert.Equal(204f, GameObject.Find("Background").transform.localScale.y, 3);
        Transform camera = GameObject.Find("Main Camera").transform;
        Transform first = camera.GetChild(0);
        // The camera's first two children are expected 200 units apart in y.
        Assert.Equal(200f, camera.GetChild(1).position.y - first.position.y, 3);
        box.backGroundScroll = true;
        float y = first.position.y;
        EngineHost.Run(1f);
        // One second of scrolling must move the first child down by exactly backGroundScrollSpeed,
        // so the speed is in units per second.
        Assert.Equal(y - box.backGroundScrollSpeed, first.position.y, 2);
    }

    [Fact]
    public void CameraMoveFollowsTheChosenCampOnlyWhenEnabled()
    {
        Game.Start(2, "chessLogicType=RandomAttack");
        EngineHost.Run(2.1f);
        ChessBox box = ChessBox.instance;
        Transform camera = GameObject.Find("Main Camera").transform;
        EngineHost.Step();
        // Following is still off here, so a frame leaves the camera at y 0.
        Assert.Equal(0f, camera.position.y);
        box.cameraFollow = true;
        box.cameraFollowCamp = ChessLogicBase.Camp.Up;
        box.triggerCameraMoveDistance = 1f;
        box.cameraMoveSpeed = 60f;
        EngineHost.Step();
        // Following the Up camp with trigger distance 1 and speed 60, a single frame is expected
        // to bring the camera to y 1.
        Assert.Equal(1f, camera.position.y, 3);
    }

    [Fact]
    public void HeadIconAttackPlacesTheSpeakEffectAndTheBackgroundEffect()
    {
        // The second override rotates the up camp's speak effect by 90 degrees before the battle
        // prefab is loaded.
        Game.Start(2, "chessLogicType=RandomAttack", "upCampHeadIconSpeakSfxPrefabRotateAngle=90");
        EngineHost.Run(2.1f);
        ChessBox.instance.HeadIconAttack(ChessLogicBase.Camp.Up);
        GameObject speak = GameObject.Find("UpSpeakSfx(Clone)");
        Vector3 mouth = GameObject.Find("upHeadIconMousePosition").transform.position;
        // The speak effect takes the mouth marker's x and y but a fixed z of -80.
        Assert.True(new Vector3(mouth.x, mouth.y, -80f) == speak.transform.position);
        // The 90 degree rotation must turn the effect's right axis to world up.
        Assert.True(Vector3.up == speak.transform.right);
        Assert.Single(GameObject.Find("upBackgroundAnimationParent").transform.Cast());
    }

    [Fact]
    public void HeadIconControllerQueuesInterruptsAndFallsBackToItsDefaultLoop()
    {
        Battle();
        // The step before SetDefaultAnimation lets the new components start first.
        var go = new GameObject("head", typeof(RectTransform), typeof(SkeletonGraphic), typeof(SpineSkeletonGraphicController));
        var controller = go.GetComponent<SpineSkeletonGraphicController>();
        EngineHost.Step();
        AnimationReferenceAsset idle = Asset("idle", 1f), attack = Asset("attack", 0.5f), hurt = Asset("hurt", 0.5f);
        controller.SetDefaultAnimation(idle);
        EngineHost.Step();
        Assert.Equal("idle", controller.GetCurAnimationName());
        controller.PlayAnimation(attack, false);
        // A null clip is expected to be ignored, so the queued attack is what plays on the next
        // frame.
        controller.PlayAnimation(null, true);
        EngineHost.Step();
        Assert.Equal("attack", controller.GetCurAnimationName());
        // Hurt is queued behind the 0.5 second attack: at 0.3 seconds attack still plays, by 0.6
        // seconds hurt has taken over.
        controller.PlayAnimation(hurt, false);
        EngineHost.Run(0.3f);
        Assert.Equal("attack", controller.GetCurAnimationName());
        EngineHost.Run(0.3f);
        Assert.Equal("hurt", controller.GetCurAnimationName());
        // With true as the second argument the attack replaces hurt on the very next frame instead
        // of waiting.
        controller.PlayAnimation(attack, true);
        EngineHost.Step();
        Assert.Equal("attack", controller.GetCurAnimationName());
        // Even that request is expected to end after its 0.5 second duration and fall back to the
        // idle default, which then holds for 3 more seconds.
        EngineHost.Run(0.6f);
        Assert.Equal("idle", controller.GetCurAnimationName());
        EngineHost.Run(3f);
        Assert.Equal("idle", controller.GetCurAnimationName());
    }

    /// <summary>
    /// Builds a bare clip reference that carries only the name and duration the controller is
    /// checked against.
    /// </summary>
    static AnimationReferenceAsset Asset(string name, float duration)
    {
        var asset = ScriptableObject.CreateInstance<AnimationReferenceAsset>();
        asset.name = name;
        asset.duration = duration;
        return asset;
    }

    [Fact]
    public void LightsSetTheirShaderGlobalsAndClearThemWhenDisabled()
    {
        Scenes.Register();
        var second = new GameObject("second", typeof(SecondLight));
        var third = new GameObject("third", typeof(ThirdLight));
        second.transform.rotation = Quaternion.Euler(0, 90, 0);
        second.GetComponent<Light>().color = new Color(0.5f, 0.5f, 0.5f);
        second.GetComponent<Light>().intensity = 2f;
        EngineHost.Step();
        Assert.Equal(1, Shader.GetGlobalInt("_SecondLight"));
        // Rotated 90 degrees about y, the light faces +x, and the global direction is expected to
        // be its negation, (-1,0,0).
        Assert.True(new Vector3(-1, 0, 0) == (Vector3)Shader.GetGlobalVector("_SecondLightDir"));
        // Grey 0.5 at intensity 2 is expected as (1,1,1,2): the colour scaled by the intensity,
        // with the intensity in alpha.
        Assert.Equal(new Color(1, 1, 1, 2), Shader.GetGlobalColor("_SecondLightColor"));
        Assert.Equal(LightType.Directional, second.GetComponent<Light>().type);
        Assert.Equal(1, Shader.GetGlobalInt("_ThirdLight"));
        // Disabling the component or deactivating its object must clear both flags to 0 at once,
        // with no frame in between.
        second.GetComponent<SecondLight>().enabled = false;
        third.SetActive(false);
        Assert.Equal(0, Shader.GetGlobalInt("_SecondLight"));
        Assert.Equal(0, Shader.GetGlobalInt("_ThirdLight"));
    }

    [Fact]
    public void FlipClipCreatesAPlayableFromACopyOfItsTemplate()
    {
        var clip = ScriptableObject.CreateInstance<SpineSkeletonFlipClip>();
        clip.template.flipX = true;
        var playable = (ScriptPlayable<SpineSkeletonFlipBehaviour>)clip.CreatePlayable(PlayableGraph.Create(), null);
        SpineSkeletonFlipBehaviour behaviour = playable.GetBehaviour();
        // The behaviour must be a separate object from the template, yet carry its flipX.
        Assert.NotSame(clip.template, behaviour);
        Assert.True(behaviour.flipX);
        Assert.False(behaviour.flipY);
        Assert.Equal(ClipCaps.None, clip.clipCaps);
    }

    [Fact]
    public void ActionListenerClicksOnlyWhenActiveAndNotHeldPastTheHover()
    {
        Scenes.Register();
        var go = new GameObject("icon", typeof(RectTransform), typeof(ActionListener));
        var listener = go.GetComponent<ActionListener>();
        int clicks = 0;
        listener.RegisterClickEvent(() => ++clicks);
        EngineHost.Step();
        // A full click through the host counts once.
        EngineHost.Click(go);
        EngineHost.Step();
        Assert.Equal(1, clicks);

        // Pointer events are called directly with null event data; pressing while hovered shrinks
        // the icon below scale 1.
        listener.OnPointerEnter(null);
        listener.OnPointerDown(null);
        EngineHost.Step();
        Assert.True(go.transform.localScale.x < 1f);
        // Leaving before the release means the later pointer-up must not count as a click.
        listener.OnPointerExit(null);
        EngineHost.Step();
        listener.OnPointerUp(null);
        Assert.Equal(1, clicks);

        // An inactive listener ignores even a full click.
        listener.isActive = false;
        EngineHost.Click(go);
        EngineHost.Step();
        Assert.Equal(1, clicks);
    }
}
