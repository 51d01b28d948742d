/*
 * Exposes the native MIDI library's setup, play, stop and pause functions through one shared
 * instance, each public method forwarding straight to its imported function and returning its
 * result.
 */
using System;
using System.Runtime.InteropServices;
namespace MidiWrapper_BRITETIX
{
    class MidiPlayer
    {
       [DllImport("MidiLibrary.dll")]
        private static extern bool Play(string fileName);
        [DllImport("MidiLibrary.dll")]
        private static extern bool Stop();
        [DllImport("MidiLibrary.dll")]
        private static extern bool InitializeLibrary();
        [DllImport("MidiLibrary.dll")]
        private static extern void Pause();
        [DllImport("MidiLibrary.dll")]
        private static extern void UnInitializeLibrary();
        [DllImport("MidiLibrary.dll")]
        private static extern bool IsplugInavailable();
        private static MidiPlayer midiPlayer = new MidiPlayer();
        private MidiPlayer()
        {

        }
        public static MidiPlayer GetInstance()
        {
            return midiPlayer;
        }
        public bool InitMIDILibrary()
        {
            // Returns false without initializing when the native availability check reports true;
            // otherwise returns the native initialization's result.
            return IsplugInavailable() ? false :
                 InitializeLibrary();
        }
        public void UnInitializeMidiLibrary()
        {
            UnInitializeLibrary();
        }
        public bool PlayMidi(String filename)
        {
            return Play(filename);
        }
        public bool StopMidi()
        {
            return Stop();
        }
        public bool PauseMidi()
        {
            Pause();
            // The native pause returns nothing, so success is always reported.
            return true;
        }

    }
}
