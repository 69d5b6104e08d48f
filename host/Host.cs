using System;
using System.IO;
using System.Linq;
using UnityEngine.Playables;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameHost
{
    /// <summary>
    /// Does the engine's part: registers the scenes, opens the boot scene, runs frames of simulated
    /// time and takes the typed commands.
    /// </summary>
    public static class Host
    {
        /// <summary>Frames run after each command at most, while anything is still moving (20 simulated seconds).</summary>
        public const int IdleFrames = 600;

        /// <summary>Clears the engine, registers the scenes, loads the boot scene and runs until idle.</summary>
        public static void Start()
        {
            EngineLoop.Reset();
            Assets.Clear();
            Scenes.RegisterAll();
            SceneManager.LoadScene("Boot");
            EngineLoop.Step();
            Settle();
        }

        /// <summary>Runs one typed command, then frames until idle; returns what it printed (also written to stdout).</summary>
        public static string Execute(string line)
        {
            var previous = Console.Out;
            var buffer = new StringWriter();
            var tee = new Tee(previous, buffer);
            Console.SetOut(tee);
            try
            {
                Commands.Run(line);
                // A quitting application runs no more frames.
                if (!EngineLoop.QuitRequested)
                {
                    EngineLoop.Step();
                    Settle();
                }
            }
            catch (Exception e)
            {
                if (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Console.WriteLine("error: " + e.Message);
            }
            finally
            {
                tee.Flush();
                Console.SetOut(previous);
            }
            return buffer.ToString();
        }

        /// <summary>Runs frames while coroutines, tweens, scene loads or a playing timeline are left, at most IdleFrames.</summary>
        static void Settle()
        {
            int frames = 0;
            while (frames < IdleFrames)
            {
                frames += EngineLoop.RunUntilIdle(IdleFrames - frames);
                if (!UnityEngine.Object.FindObjectsOfType<PlayableDirector>().Any(d => d.state == PlayState.Playing)) break;
                EngineLoop.Step();
                frames++;
            }
        }

        /// <summary>Writes to the console and to a buffer at once.</summary>
        class Tee : TextWriter
        {
            readonly TextWriter a, b;
            public Tee(TextWriter a, TextWriter b) { this.a = a; this.b = b; }
            public override System.Text.Encoding Encoding => a.Encoding;
            public override void Write(char value) { a.Write(value); b.Write(value); }
            public override void Write(string value) { a.Write(value); b.Write(value); }
            public override void WriteLine(string value) { a.WriteLine(value); b.WriteLine(value); }
            public override void Flush() { a.Flush(); b.Flush(); }
        }
    }
}
