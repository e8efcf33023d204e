// Stand-in host for the engine's periphery: its per-frame work, its reset, and the screen's pixels.
using System;
using UnityEngine;
using UnityEngine.Video;

namespace StandIn
{
    internal static class Periphery
    {
        internal static void Reset()
        {
            Physics2D.Reset();
            WebHost.Reset();
            Android.Calls.Clear();
            RenderTexture.active = null;
            GL.matrix = null;
            ScreenBuffer.Clear();
        }

        internal static void Step(float dt)
        {
            WebHost.Step();
            foreach (var player in UnityEngine.Object.FindObjectsOfType<VideoPlayer>()) player.Advance(dt);
        }
    }

    // What the screen shows, Screen.width x Screen.height pixels from the bottom left; black until the host fills it.
    public static class ScreenBuffer
    {
        static Color[] pixels;

        public static void SetPixels(Color[] colors)
        {
            if (colors.Length != Screen.width * Screen.height) throw new ArgumentException("The screen is " + Screen.width + "x" + Screen.height + " pixels.");
            pixels = (Color[])colors.Clone();
        }

        internal static void Clear() => pixels = null;

        internal static (Color[] pixels, int width, int height) Current()
        {
            if (pixels == null || pixels.Length != Screen.width * Screen.height)
            {
                pixels = new Color[Screen.width * Screen.height];
                Array.Fill(pixels, Color.black);
            }
            return (pixels, Screen.width, Screen.height);
        }
    }
}
