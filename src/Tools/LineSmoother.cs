/*
 * Turns a polyline into denser points along a smooth path. Each coordinate gets its own curve
 * keyed by point index, with smoothed tangents, and the curves are sampled at fractional indices
 * between neighbouring points. The output keeps every input point in order and adds interior
 * points about segmentSize apart along each straight span.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Tools
{
    public static class LineSmoother
    {
        public static Vector3[] SmoothLine(Vector3[] inputPoints, float segmentSize)
        {
            AnimationCurve curveX = new AnimationCurve();
            AnimationCurve curveY = new AnimationCurve();
            AnimationCurve curveZ = new AnimationCurve();

            Keyframe[] keysX = new Keyframe[inputPoints.Length];
            Keyframe[] keysY = new Keyframe[inputPoints.Length];
            Keyframe[] keysZ = new Keyframe[inputPoints.Length];

            for (int i = 0; i < inputPoints.Length; i++)
            {
                // Keys are at whole-number indices, so a position of i + 0.5 lies halfway between
                // point i and point i + 1.
                keysX[i] = new Keyframe(i, inputPoints[i].x);
                keysY[i] = new Keyframe(i, inputPoints[i].y);
                keysZ[i] = new Keyframe(i, inputPoints[i].z);
            }

            curveX.keys = keysX;
            curveY.keys = keysY;
            curveZ.keys = keysZ;

            for (int i = 0; i < inputPoints.Length; i++)
            {
                curveX.SmoothTangents(i, 0f);
                curveY.SmoothTangents(i, 0f);
                curveZ.SmoothTangents(i, 0f);
            }
            
            List<Vector3> outputPoints = new List<Vector3>();

            for (int i = 0; i < inputPoints.Length; i++)
            {
                outputPoints.Add(inputPoints[i]);

                if (i + 1 < inputPoints.Length)
                {
                    float distance = Vector3.Distance(inputPoints[i], inputPoints[i + 1]);
                    // E.g. distance 1 and segment size 0.1 give 10 segments and 9 added points at
                    // i + 0.1 to i + 0.9; a distance under two segment sizes adds none.
                    int segmentsBetween = (int)(distance / segmentSize);

                    for (int j = 1; j < segmentsBetween; j++)
                    {
                        float pos = (float)j / segmentsBetween + i;
                        Vector3 smoothenedValue = new Vector3(curveX.Evaluate(pos), curveY.Evaluate(pos), curveZ.Evaluate(pos));

                        outputPoints.Add(smoothenedValue);
                    }
                }
            }

            return outputPoints.ToArray();
        }
    }
}
