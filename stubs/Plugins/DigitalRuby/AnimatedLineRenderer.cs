// Stand-in for DigitalRuby's AnimatedLineRenderer: a line drawn point by point; the game queues the points of a
// route with Enqueue and clears it with Reset. There is no drawing here: the queued points are kept.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.AnimatedLineRenderer
{
    public class AnimatedLineRenderer : MonoBehaviour
    {
        public List<Vector3> Points { get; } = new List<Vector3>();

        public void Enqueue(Vector3 pos)
        {
            Points.Add(pos);
        }

        public void Reset()
        {
            Points.Clear();
        }
    }
}
