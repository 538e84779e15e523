/*
 * Plays a three-frame Gif through GifPlayer on the engine loop. It checks that each frame stays on
 * screen for its own delay and that playback wraps back to the first frame. The object stays
 * inactive until the Gif is assigned, so the player starts with its frames in place. Each sprite
 * change is recorded with the time it was seen.
 */
using System.Collections.Generic;
using GifImporter;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GifTests
    {
        [Fact]
        public void GifPlayerShowsEachFrameForItsDelayAndWraps()
        {
            TestEnv.Reset();
            int[] delays = { 100, 200, 300 };
            var gif = ScriptableObject.CreateInstance<Gif>();
            gif.Frames = new List<GifFrame>();
            foreach (int delay in delays)
            {
                gif.Frames.Add(new GifFrame { DelayInMs = delay, Sprite = Resources.Load<Sprite>("Gif/" + delay) });
            }
            var go = new GameObject("Gif");
            go.SetActive(false);
            var renderer = go.AddComponent<SpriteRenderer>();
            go.AddComponent<GifPlayer>().Gif = gif;
            go.SetActive(true);

            // The sprite shown and the time it appeared, for each change over two loops.
            var shown = new List<(Sprite sprite, float time)> { (renderer.sprite, Time.time) };
            // Seven sprites means six changes: two full loops and then the return to frame 0.
            while (shown.Count < 7)
            {
                EngineLoop.Step();
                if (renderer.sprite != shown[shown.Count - 1].sprite)
                {
                    shown.Add((renderer.sprite, Time.time));
                }
            }

            for (int i = 0; i < 6; i++)
            {
                Assert.Same(gif.Frames[i % 3].Sprite, shown[i].sprite);
                float held = shown[i + 1].time - shown[i].time;
                // A change is seen only at a step, so a hold can exceed its delay by up to one
                // frame time. A 200 ms frame must last from 0.199 to 0.201 s plus FrameTime.
                Assert.InRange(held, delays[i % 3] / 1000f - 0.001f, delays[i % 3] / 1000f + EngineLoop.FrameTime + 0.001f);
            }
            Assert.Same(gif.Frames[0].Sprite, shown[6].sprite);
        }
    }
}
