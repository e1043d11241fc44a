/*
 * Runs asynchronous loads on coroutines hosted by a single Loader component. load_asset and
 * load_scene build a Request, add_request hands it to the static loader instance, and process_co
 * waits for the request's load() before invoking its on_load_finish_ callback. Asset requests are
 * cached in requests_ by path, while scene requests are created fresh on each call.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JalmeDex
{
    public class Loader : MonoBehaviour 
    {
        /// <summary>
        /// Set only in Awake; add_request needs this to be true because it uses the static loader
        /// assigned there.
        /// </summary>
        public static bool is_ready = false;
        static Loader loader;
        void Awake()
        {
            loader = this;
            is_ready = true;
        }

        static Dictionary<string, Request> requests_ = new Dictionary<string, Request>();

        /// <summary>
        /// A repeated path returns the same AssetRequest, but its load still runs again and
        /// replaces asset when it finishes.
        /// </summary>
        public static Request load_asset( string path )
        {
            Request req;
            if (!requests_.TryGetValue(path, out req))
            {
                req = new AssetRequest{ path = path };
                // Keyed by ukey, which defaults to path, so the TryGetValue lookup above finds it.
                requests_.Add(req.ukey, req);
            }

            add_request(req);
            return req;
        }

        public static Request load_scene( string path )
        {
            SceneRequest req = new SceneRequest{ path = path };
            add_request(req);
            return req;
        }

        void process( Request req )
        {
            StartCoroutine(process_co(req));
        }

        IEnumerator process_co( Request req )
        {
            // Yielding the IEnumerator runs load() as a nested coroutine to its end before the
            // callback fires.
            yield return req.load();

            if (req.on_load_finish_ != null)
            {
                // The flag is always true here; a missing resource shows up as a null asset, not
                // as false.
                req.on_load_finish_(req, true);
            }
        }

        public static void add_request( Request req )
        {
            loader.process(req);
        }
    }

	public abstract class Request 
    {
        public delegate void OnLoadFinish( Request req , bool succ );
        public OnLoadFinish on_load_finish_;

        public string path = null;
        public abstract IEnumerator load();

        /// <summary>
        /// Cache key for requests_; subclasses can override it.
        /// </summary>
        public virtual string ukey{ get{ return path; } }
    }

    public class AssetRequest : Request
    {
        private Object asset_;
        public Object asset {
            get{ return asset_; }
        }

        override public IEnumerator load()
        {
            // path is relative to a Resources folder and has no extension.
            ResourceRequest req = Resources.LoadAsync(path);
            yield return req;
            asset_ = req.asset;
        }
    }

    public class PrefabRequest : Request
    {
        override public IEnumerator load()
        {
            yield break;
        }
    }

    public class ByteRequest : Request
    {
        override public IEnumerator load()
        {
            yield break;
        }   
    }

    public class SceneRequest : Request
    {
        override public IEnumerator load()
        {
            // path must be a scene name or path known to the build settings.
            yield return SceneManager.LoadSceneAsync(path);
        }
    }
}
