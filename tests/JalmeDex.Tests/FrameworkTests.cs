/*
 * Tests the framework layer: booting and shutting down the system manager, loading assets, the
 * config lookup chain, keeping the resource version, path helpers, event dispatch, cache pools and
 * small utilities. Several tests clear a static cache through reflection (the SystemManager
 * singleton, the InitConf instance, the resource version) so the next read rebuilds it; the
 * clearing must come before that read. Tests that add static listeners, swap the log delegate or
 * write files undo this in finally blocks so later tests start clean.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using JalmeDex;
using JalmeDexEngine;
using UnityEngine;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using Xunit;

public class FrameworkTests
{
    [Fact]
    public void BootRunsTheSystemsAndLuaIntoTheLoginSceneAndReleasesOnQuit()
    {
        // Counts scene-change dispatches; EventMgr is static, so the listener is removed in
        // finally.
        int dispatched = 0;
        Action listener = () => ++dispatched;
        EventMgr.add_listener(JalmeDexEvent.EID.BeforeChangeScene, listener);
        try
        {
            // Clearing the singleton makes Game.Start build a new manager, so a manager left shut
            // down by an earlier test cannot leak in.
            typeof(TSingleton<SystemManager>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Game.Start(0);
            EngineHost.Run(1f);
            Assert.Equal(Scenes.LoginPath, SceneManager.GetActiveScene().path);
            // One second must reach the login scene with exactly one scene change dispatched on
            // the way.
            Assert.Equal(1, dispatched);
            Assert.NotNull(GameObject.Find("LoginPanel"));
            Assert.NotNull(GameObject.Find("MainModule"));
            SystemManager manager = TSingleton<SystemManager>.Instance;
            Assert.Equal(SystemState.Ready, manager.system_state_);
            var initialised = Game.Field<List<IInitializable>>(manager, "initializable_list_");
            // Exactly two initialisable systems, in this order: the engine SceneManager, then
            // XLuaManager.
            Assert.Equal(new[] { typeof(JalmeDexEngine.SceneManager), typeof(XLuaManager) }, initialised.ConvertAll(s => s.GetType()));
            Assert.Contains(Game.Field<List<IUpdateable>>(manager, "updateable_list_"), s => s is EventMgr);
            Assert.Empty(Game.Errors);
            var ticks = new Ticks();
            manager.RegisterSystem(ticks);
            EngineHost.Step();
            // A system registered after boot gets one frame's callbacks in order: fixed, update,
            // late.
            Assert.Equal(new[] { "fixed", "update", "late" }, ticks.calls);
            EngineHost.Quit();
            Assert.Equal(SystemState.Shutdown, manager.system_state_);
        }
        finally
        {
            EventMgr.rm_listener(JalmeDexEvent.EID.BeforeChangeScene, listener);
        }
    }

    /// <summary>
    /// Records each callback it gets and reports order 0 for every interface.
    /// </summary>
    class Ticks : ICoreSystem, IFixedUpdateable, IUpdateable, ILateUpdateable
    {
        public List<string> calls = new List<string>();
        public int GetExecuteOrder(ESystemInterfaceType type) { return 0; }
        public void FixedUpdate() { calls.Add("fixed"); }
        public void Update() { calls.Add("update"); }
        public void LateUpdate() { calls.Add("late"); }
    }

    [Fact]
    public void LoadAssetHandsBackTheAssetAndCallsBack()
    {
        Scenes.Register();
        new GameObject("Loader", typeof(Loader));
        bool finished = false;
        // The finish handler is attached after the call and still fires on the next step, so the
        // load is expected to finish in a later frame.
        var req = (AssetRequest)Loader.load_asset("MainModule");
        req.on_load_finish_ += (r, succ) => finished = succ;
        EngineHost.Step();
        Assert.True(finished);
        // The request's asset must be the same instance Resources.Load returns.
        Assert.Same(Resources.Load<GameObject>("MainModule"), req.asset);
    }

    /// <summary>
    /// Clears the cached instance so the next InitConf read loads the files again.
    /// </summary>
    static void ForgetInitConf()
    {
        typeof(InitConf).GetField("_inst", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    [Fact]
    public void InitConfReadsTheExternalFileThenResourcesThenDefaults()
    {
        string external = PathUtils.get_res_path("initconf.json", PathUtils.StoreLocation.External);
        string resource = Path.Combine(Application.dataPath, "Resources", "initconf.txt");
        try
        {
            File.WriteAllText(resource, "{\"version_\":\"1.2.30\",\"patch_port_\":8080}");
            // The external file wins over the resource file while it exists.
            File.WriteAllText(external, "{\"version_\":\"1.2.345\",\"is_debug_\":true,\"login_server_type_\":2}");
            ForgetInitConf();
            // svn_version is expected to be the last dotted part of the version, 345 from 1.2.345.
            Assert.Equal(345, InitConf.svn_version);
            Assert.True(InitConf.is_debug);
            // login_server_type_ 2 is expected to read as a cloud server.
            Assert.True(InitConf.is_cloudserver);
            // A key absent from both files falls back to its default.
            Assert.Equal("init_all_coroutine", InitConf.init_entry);

            // Without the external file the resource file supplies version and port.
            File.Delete(external);
            ForgetInitConf();
            Assert.Equal("1.2.30", InitConf.version);
            Assert.Equal(8080, InitConf.patch_port);

            // With neither file, the defaults are "invalid version" and svn version 0.
            File.Delete(resource);
            ForgetInitConf();
            Assert.Equal("invalid version", InitConf.version);
            Assert.Equal(0, InitConf.svn_version);
        }
        finally
        {
            File.Delete(external);
            File.Delete(resource);
            ForgetInitConf();
        }
    }

    [Fact]
    public void VersionHelperKeepsTheResourceVersionAcrossARestart()
    {
        // A fresh GUID means a value stored by an earlier run cannot pass the test.
        string version = "res-" + Guid.NewGuid().ToString("N");
        VersionHelper.update_res_version(version);
        Scenes.Register();
        // Clearing the cached field forces res_version to read back what update_res_version
        // stored.
        typeof(VersionHelper).GetField("res_version_", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Assert.Equal(version, VersionHelper.res_version);
    }

    [Fact]
    public void PathUtilsBuildsResBundleAndWwwPaths()
    {
        // Bundle paths are lower-cased, backslashes become slashes and a trailing slash is
        // dropped.
        Assert.Equal("bundlesnew/android/ui", PathUtils.format_bundle_path("BundlesNew\\android\\UI/"));
        Assert.Equal("BundlesNew/android", PathUtils.get_bundle_dir());
        Assert.Equal("jar:file://" + Application.dataPath + "!/assets/ui", PathUtils.get_bundle_path("ui"));
        Assert.Equal(Application.persistentDataPath + "/ui", PathUtils.get_bundle_path("ui", PathUtils.StoreLocation.External));
        Assert.Equal("file://" + Application.persistentDataPath + "/ui", PathUtils.get_res_www_path("ui", PathUtils.StoreLocation.External));
        // The hash is the absolute value of dataPath's hash code, written in decimal.
        Assert.Equal(Math.Abs(Application.dataPath.GetHashCode()).ToString(), PathUtils.data_path_hash);
    }

    [Fact]
    public void EventDataRemovesOnceListenersAndDefersChangesMadeDuringATrigger()
    {
        var data = new EventData();
        var calls = new List<string>();
        // Both are once listeners; the test expects keep, returning false, to stay and drop,
        // returning true, to be removed after its call.
        Func<bool> keep = () => { calls.Add("keep"); return false; };
        Func<bool> drop = () => { calls.Add("drop"); return true; };
        Action late = () => calls.Add("late");
        Action adder = null;
        // Adder subscribes late and unsubscribes itself mid-trigger; neither change may show in
        // that trigger, so late only runs, and adder stops, on the next one.
        adder = () => { calls.Add("adder"); data.subscribe(late).once(); data.unsubscribe(adder); };
        data.subscribe(keep).once();
        data.subscribe(drop).once();
        data.subscribe(adder);
        data.trigger();
        Assert.Equal(new[] { "keep", "drop", "adder" }, calls);
        calls.Clear();
        data.trigger();
        Assert.Equal(new[] { "keep", "late" }, calls);

        // A set invoker takes over the dispatch, so none of the listeners run.
        data.invoker = (d, args) => { calls.Add("invoker"); return null; };
        calls.Clear();
        data.trigger();
        Assert.Equal(new[] { "invoker" }, calls);

        // A listener that dispatches the same event again: changes wait for the outer dispatch.
        var nested = new EventData();
        Action inner = () => calls.Add("inner");
        int depth = 0;
        // Outer re-triggers the event once, at depth 1; inner runs in the nested trigger and again
        // in the outer one, and only then is it dropped. With removal applied at once there would
        // be a single inner call, not two.
        Action outer = () => { if (++depth == 1) nested.trigger(); };
        nested.subscribe(outer);
        nested.subscribe(inner).once();
        calls.Clear();
        nested.trigger();
        nested.trigger();
        Assert.Equal(new[] { "inner", "inner" }, calls);
    }

    [Fact]
    public void EventMgrDispatchesArgumentsAndStopsAfterRemove()
    {
        var seen = new List<string>();
        Action<string> listener = s => seen.Add(s);
        EventMgr.add_listener(JalmeDexEvent.EID.BeforeChangeScene, listener);
        EventMgr.dispatch(JalmeDexEvent.EID.BeforeChangeScene, "a");
        EventMgr.rm_listener(JalmeDexEvent.EID.BeforeChangeScene, listener);
        EventMgr.dispatch(JalmeDexEvent.EID.BeforeChangeScene, "b");
        // Only the value dispatched before removal arrives.
        Assert.Equal(new[] { "a" }, seen);
    }

    /// <summary>
    /// Counts on_release calls by their ret flag before passing them on to the base.
    /// </summary>
    class Pool : MultiCachePool<string, object>
    {
        public int released, rejected;
        public Pool() : base(10, 3) { }
        public override bool on_release(object o, bool ret) { if (ret) ++released; else ++rejected; return base.on_release(o, ret); }
    }

    [Fact]
    public void CachePoolsRecycleInRingOrderWithinTheirSize()
    {
        var pool = new Pool();
        object a = new object(), b = new object(), c = new object(), d = new object(), e = new object();
        Assert.True(pool.release("k", a));
        Assert.True(pool.release("k", b));
        Assert.True(pool.release("k", c));
        // The key holds three items, so a fourth is refused.
        Assert.False(pool.release("k", d));
        Assert.False(pool.release("k", null));
        // Five releases give three accepted and one refused, so the null never reaches on_release.
        Assert.Equal((3, 1), (pool.released, pool.rejected));
        Assert.Equal(3, pool.size);
        // Items come back oldest first, an unknown key gives null, and size counts items held over
        // all keys.
        Assert.Same(a, pool.get("k"));
        Assert.Null(pool.get("other"));
        Assert.Equal(2, pool.size);

        CachePool<object> ring = pool["k"];
        // Taking a out freed a place, so d now fits.
        Assert.True(pool.release("k", d));
        Assert.True(ring.remove(c));
        Assert.False(ring.remove(e));
        // After c is removed, shrink returns the remaining b and d in ring order, leaving the ring
        // empty and deletable.
        Assert.Equal(new[] { b, d }, ring.shrink());
        Assert.True(ring.can_delete());
        Assert.Null(ring.get());
    }

    class Recorder
    {
        /// <summary>
        /// Shared by Late and Early and cleared at the start of the ordering test.
        /// </summary>
        public static List<string> calls = new List<string>();
    }

    /// <summary>
    /// Reports order 5, so it runs after Early, which reports 1.
    /// </summary>
    [RegisterSystem(typeof(Late), true)]
    class Late : ICoreSystem, IInitializable, IUpdateable
    {
        public int GetExecuteOrder(ESystemInterfaceType type) { return 5; }
        public void Init() { Recorder.calls.Add("late init"); }
        public void Release() { Recorder.calls.Add("late release"); }
        public void Update() { Recorder.calls.Add("late update"); }
    }

    [RegisterSystem(typeof(Early), true)]
    class Early : ICoreSystem, IInitializable, IUpdateable, IResetable
    {
        public int GetExecuteOrder(ESystemInterfaceType type) { return 1; }
        /// <summary>
        /// Early throws from Init and Update to check that failures are logged and do not stop the
        /// other system.
        /// </summary>
        public void Init() { throw new InvalidOperationException("early init failed"); }
        public void Release() { Recorder.calls.Add("early release"); }
        public void Update() { throw new InvalidOperationException("early update failed"); }
        public void Reset() { Recorder.calls.Add("early reset"); }
    }

    [Fact]
    public void SystemManagerOrdersSystemsLogsFailuresAndUpdatesOnlyWhenReady()
    {
        Recorder.calls.Clear();
        Game.Errors.Clear();
        var manager = new SystemManager();
        manager.RegisterSystem(new Late());
        manager.RegisterSystem(new Early());
        manager.OnUpdate();
        // Before OnInit the manager is not ready, so an update reaches neither system.
        Assert.Empty(Recorder.calls);
        // Orders are applied before init, so Early (1) goes before Late (5) in every list.
        manager.ModifySystemInterfaceExecuteOrder();
        manager.OnInit(true);
        Assert.Equal(SystemState.Ready, manager.system_state_);
        manager.OnUpdate();
        manager.OnReset();
        manager.OnRelease();
        manager.OnUpdate();
        // Early's init and update throw and leave no record; only Early takes reset; release runs
        // Early then Late; the update after release adds nothing.
        Assert.Equal(new[] { "late init", "late update", "early reset", "early release", "late release" }, Recorder.calls);
        // The two failures are logged in the order they happened.
        Assert.Equal(2, Game.Errors.Count);
        Assert.Contains("early init failed", Game.Errors[0]);
        Assert.Contains("early update failed", Game.Errors[1]);
    }

    [Fact]
    public void HelpersComputeCrossesHashesSizesAndReflectedValues()
    {
        Vector2 cross;
        // The diagonals of the square from (0,0) to (2,2) cross at its centre, (1,1); two parallel
        // lines give false.
        Assert.True(MathUtils.CalculateCross(new Vector2(0, 0), new Vector2(2, 2), new Vector2(0, 2), new Vector2(2, 0), out cross));
        Assert.Equal(new Vector2(1, 1), cross);
        Assert.False(MathUtils.CalculateCross(new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1), out cross));
        // y is ignored: (3,4) in x and z is 5 from the origin.
        Assert.Equal(5f, MathUtils.dist_2d(new Vector3(0, 9, 0), new Vector3(3, 0, 4)));
        // Angles wrap into 0 to 360: 370 gives 10 and -30 gives 330.
        Assert.Equal(10f, MathUtils.ClampAngleAxis(370f, 0, 360));
        Assert.Equal(330f, MathUtils.ClampAngleAxis(-30f, 0, 360));
        // The MD5 of "abc", written as upper-case hex.
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", HashUtils.bytes_md5(System.Text.Encoding.ASCII.GetBytes("abc")));
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        File.WriteAllText(file, "abc");
        // The file hash must be readable while another read handle is still open.
        using (File.OpenRead(file))
        {
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", HashUtils.file_md5_sum(file));
        }
        File.Delete(file);
        // Sizes use base 1024 and three decimals: 1536 bytes is 1.500 kb.
        Assert.Equal("1.500 kb", Utils.get_filesize_string(1536));
        Assert.Equal("2.000 mb", Utils.get_filesize_string(2 * 1024 * 1024));

        var target = new InitConf();
        // Both helpers reach the non-public field version_ by its name.
        ReflectionUtils.set_value(target, "version_", "9.9.9");
        Assert.Equal("9.9.9", ReflectionUtils.get_value(target, "version_"));
        Assert.Equal("9.9.9", new ReflectionUtils.ReflectionHandle(typeof(InitConf)).get_field_value(target, "version_"));

        var logged = new List<string>();
        // The log delegate is swapped for a recorder and put back in finally; log_format must
        // format once and pass the result on.
        JalmeDexLog.log_func saved = JalmeDexLog.log;
        JalmeDexLog.log = (fmt, args) => logged.Add(string.Format(fmt, args));
        try
        {
            JalmeDexLog.log_format("{0}-{1}", 1, 2);
        }
        finally
        {
            JalmeDexLog.log = saved;
        }
        Assert.Equal(new[] { "1-2" }, logged);
    }
}
