/*
 * Shows a Gif's frames on this object's SpriteRenderer or UI Image, in edit and play mode.
 * OnEnable shows the first frame; Update advances one frame after Apply's scheduled time passes,
 * only in play mode, and re-applies when the Gif field changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GifImporter
{
	[ExecuteAlways]
	public class GifPlayer : MonoBehaviour
	{
		public Gif Gif;

		private int _index;
		private float _flip;

		private Gif _setGif;

		private void OnEnable()
		{
			if (Gif == null)
			{
				return;
			}

			var frames = Gif.Frames;

			if(frames == null || frames.Count == 0)
			{
				return;
			}			

			_index = 0;

			if (_index > frames.Count - 1)
			{
				_index %= frames.Count;
			}

			var frame = frames[_index];

			Apply(frame);
		}

		private void Update()
		{
			if(Gif == null)
			{
				return;
			}

			var frames = Gif.Frames;

			if(frames == null || frames.Count == 0)
			{
				return;
			}

			var currentIndex = _index;

			if (Application.isPlaying)
			{
				if(_flip < Time.time)
				{
					currentIndex++;
				}
			}

			// Wraps the index: 3 of 3 frames becomes 0.
			if (currentIndex > frames.Count - 1)
			{
				currentIndex %= frames.Count;
			}

			if (currentIndex != _index || _setGif != Gif)
			{
				_index = currentIndex;
				var frame = frames[_index];
				Apply(frame);
			}
		}

		private void Apply(GifFrame frame)
		{
			// Initialized here because the second TryGetComponent call is skipped when a
			// SpriteRenderer is found.
			Image img = null;

			if (TryGetComponent(out SpriteRenderer ren) || TryGetComponent(out img))
			{
				// A 100 ms delay schedules the next step 0.1 s from now.
				_flip = Time.time + frame.DelayInMs * 0.001f;

				if (ren != null)
				{
					ren.sprite = frame.Sprite;
				}
				else if (img != null)
				{
					img.sprite = frame.Sprite;
				}

				_setGif = Gif;
			}
		}
	}
}
