/*
 * One animation frame: its sprite and display time in milliseconds.
 */
using UnityEngine;
using System;

namespace GifImporter
{
	[Serializable]
	public class GifFrame
	{
		public int DelayInMs;
		public Sprite Sprite;
	}
}
