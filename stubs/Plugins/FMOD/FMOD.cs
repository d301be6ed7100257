// Stand-in for the FMOD audio device (FMOD, FMOD.Studio, FMODUnity): there is no sound output here.
// Buses keep their volume, event instances their playing state and parameter values; nothing is played.
// The banks are shipped as data in their plainest form: StreamingAssets/<bank>.bank.txt (at the root, where built
// banks sit; a folder there would be taken for a data folder) lists the bank's event paths, one a line.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE }
}

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public enum PLAYBACK_STATE { PLAYING, STOPPED }

    // Handles are structs, as in FMOD: a default (unset) handle is invalid and every call on it just fails.
    public struct Bus
    {
        internal BusState state;
        internal class BusState { public string path; public float volume = 1f; }

        public RESULT setVolume(float volume)
        {
            if (state == null) return RESULT.ERR_INVALID_HANDLE;
            state.volume = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            volume = state?.volume ?? 0f;
            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        // Nothing plays, so no event is routed through a bus and there is nothing to stop.
        public RESULT stopAllEvents(STOP_MODE mode) => state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
    }

    public struct EventInstance
    {
        internal EventState state;
        internal class EventState
        {
            public string path;
            public bool playing, released;
            public Dictionary<string, ParameterInstance.ParamState> parameters = new Dictionary<string, ParameterInstance.ParamState>();
        }

        public bool isValid() => state != null && !state.released;

        public RESULT start()
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            state.playing = true;
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            state.playing = false;
            return RESULT.OK;
        }

        public RESULT release()
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            state.released = true;
            return RESULT.OK;
        }

        public RESULT getDescription(out EventDescription description)
        {
            description = new EventDescription { path = state?.path };
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE playbackState)
        {
            playbackState = isValid() && state.playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getParameter(string name, out ParameterInstance parameter)
        {
            parameter = default;
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            if (!state.parameters.TryGetValue(name, out var param)) state.parameters[name] = param = new ParameterInstance.ParamState();
            parameter.state = param;
            return RESULT.OK;
        }
    }

    public struct ParameterInstance
    {
        internal ParamState state;
        internal class ParamState { public float value; }

        public RESULT getValue(out float value)
        {
            value = state?.value ?? 0f;
            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setValue(float value)
        {
            if (state == null) return RESULT.ERR_INVALID_HANDLE;
            state.value = value;
            return RESULT.OK;
        }
    }

    public struct EventDescription
    {
        internal string path;

        public RESULT getPath(out string path)
        {
            path = this.path;
            return path == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
    }

    public struct Bank
    {
        internal List<EventDescription> events;

        public RESULT getEventList(out EventDescription[] array)
        {
            array = events?.ToArray() ?? new EventDescription[0];
            return events == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
    }

    public class StudioSystem
    {
        private List<Bank> banks;

        public RESULT getBankList(out Bank[] array)
        {
            if (banks == null)
            {
                banks = new List<Bank>();
                string folder = Application.streamingAssetsPath;
                if (System.IO.Directory.Exists(folder))
                    foreach (string file in System.IO.Directory.GetFiles(folder, "*.bank.txt"))
                    {
                        var bank = new Bank { events = new List<EventDescription>() };
                        foreach (string line in System.IO.File.ReadAllLines(file))
                            if (line.Trim().StartsWith("event:/")) bank.events.Add(new EventDescription { path = line.Trim() });
                        banks.Add(bank);
                    }
            }
            array = banks.ToArray();
            return RESULT.OK;
        }
    }
}

namespace FMODUnity
{
    using FMOD.Studio;

    // Marks a field as holding FMOD event paths (an inspector hint in Unity).
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute { }

    public static class RuntimeManager
    {
        private static readonly Dictionary<string, Bus.BusState> buses = new Dictionary<string, Bus.BusState>();

        public static StudioSystem StudioSystem { get; } = new StudioSystem();
        public static bool IsInitialized => true;
        public static bool HasBanksLoaded => true;

        // Banks load synchronously here (there are none to load), so there is nothing to wait for.
        public static void WaitForAllLoads() { }

        public static Bus GetBus(string path)
        {
            if (!buses.TryGetValue(path, out var state)) buses[path] = state = new Bus.BusState { path = path };
            return new Bus { state = state };
        }

        public static EventInstance CreateInstance(string path)
        {
            return new EventInstance { state = new EventInstance.EventState { path = path } };
        }

        public static void PlayOneShot(string path, Vector3 position = default)
        {
            EventInstance instance = CreateInstance(path);
            instance.start();
            instance.release();
        }
    }
}
