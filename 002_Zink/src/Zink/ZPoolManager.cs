/*
 * Owns four pairs of pools: sound sources, music sources, handles and music handles. Each pair has
 * an available pool with a factory and config-driven sizes, plus an active pool with no factory
 * that only records what is in use. Get methods take from an available pool, and the Put methods
 * move an object to one side of its pair by removing it from the other. The constructor reads
 * ZManager.Config, which must already be set, and publishes itself as the static Instance the
 * sources call.
 */
using UnityEngine;

namespace Zink
{
    public class ZPoolManager
    {
        internal ZPool _sAvailable, _sActive;
        internal ZPool _mAvailable, _mActive;
        internal ZPool _hAvailable, _hActive;
        internal ZPool _mhAvailable, _mhActive;

        ZConfig _config;

        public ZPoolManager()
        {
            _config = ZManager.Config;

            Instance = this;

            EnsurePools();
        }

        /// <summary>
        /// Only missing pools are created, so repeated calls keep existing pools and their
        /// contents.
        /// </summary>
        internal bool EnsurePools()
        {
            if(_sAvailable == null)
                _sAvailable = new ZPool(_config.MinSourcesCount, _config.MaxSourcesCount, ZSource.CreateInstance);

            if(_sActive == null)
                _sActive = new ZPool();

            if(_mAvailable == null)
                _mAvailable = new ZPool(_config.MinMusicSourcesCount, _config.MaxMusicSourcesCount, ZMusicSource.CreateMusicInstance);

            if(_mActive == null)
                _mActive = new ZPool();

            if(_hAvailable == null)
                _hAvailable = new ZPool(_config.MinSourcesCount, _config.MaxSourcesCount + 1, ZHandle.CreateZHandle);

            if(_hActive == null)
                _hActive = new ZPool();

            if(_mhAvailable == null)
                _mhAvailable = new ZPool(_config.MinMusicSourcesCount, _config.MaxMusicSourcesCount, ZMusicHandle.CreateZMusicHandle);

            if(_mhActive == null)
                _mhActive = new ZPool();
            
            return true;
        }

        internal ZSource GetSource()
        {
            // Returns null when the pool is empty and already at its cap. The cast relies on the
            // factory having made a ZSource.
            ZSource source = (ZSource)_sAvailable.GetObject();
            if(source == null)
                return null;
            return source;
        }

        internal ZSource GetMusicSource()
		{
			ZSource source = (ZSource)_mAvailable.GetObject();
			if(source == null)
				return null;
			return source;
		}

		internal ZHandle GetHandle()
        {
            ZHandle hdl = (ZHandle)_hAvailable.GetObject();
            if(hdl == null)
                return null;
            return hdl;
        }

		internal ZMusicHandle GetMusicHandle()
		{
			ZMusicHandle hdl = (ZMusicHandle)_mhAvailable.GetObject();
			if(hdl == null)
				return null;
			return hdl;
		}

		internal bool PutSourceAvailable(ZSource source)
        {

            // RemoveObject ignores objects the pool does not hold, so a source just taken by
            // GetObject is simply added to the active pool.
            _sActive.RemoveObject(source);

            return _sAvailable.PutObject(source);
        }

        internal bool PutSourceActive(ZSource source)
        {

            _sAvailable.RemoveObject(source);

            return _sActive.PutObject(source);
        }

        internal bool PutHandleAvailable(ZHandle hdl)
        {
            _hActive.RemoveObject(hdl);
            return _hAvailable.PutObject(hdl);
        }

        internal bool PutHandleActive(ZHandle hdl)
        {
            _hAvailable.RemoveObject(hdl);
            return _hActive.PutObject(hdl);
        }

		internal bool PutMusicHandleAvailable(ZHandle hdl)
		{
			_mhActive.RemoveObject(hdl);
			return _mhAvailable.PutObject(hdl);
		}

		internal bool PutMusicHandleActive(ZHandle hdl)
		{
			_mhAvailable.RemoveObject(hdl);
			return _mhActive.PutObject(hdl);
		}

		internal bool PutMusicSourceAvailable(ZSource source)
		{

			_mActive.RemoveObject(source);

			return _mAvailable.PutObject(source);
		}

		internal bool PutMusicSourceActive(ZSource source)
		{

			_mAvailable.RemoveObject(source);

			return _mActive.PutObject(source);
		}

		internal void DestroySource(ZSource source)
        {
            // Removes the source from whichever source pool holds it, checking all four.
            _sActive.RemoveObject(source);
            _sAvailable.RemoveObject(source);
			_mAvailable.RemoveObject(source);
			_mActive.RemoveObject(source);
		}

		public static ZPoolManager Instance;
    }
}
