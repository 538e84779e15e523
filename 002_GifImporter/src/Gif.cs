/*
 * Asset holding an ordered frame list, creatable from Unity's asset Create menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GifImporter
{
    [CreateAssetMenu(fileName = nameof(Gif), menuName = 	  "GifImporter/" + nameof(Gif), order = 0)]
    public class Gif : ScriptableObject
	{
		public List<GifFrame> Frames;
	}
}
