/*
 * Samples a cubic Bezier curve with control points A to D into a caller-supplied list, computing
 * each point by repeated linear interpolation.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BezierCurve
{
    public static void GetBezierCurve(Vector3 A, Vector3 B, Vector3 C, Vector3 D, List<Vector3> curvePoints)
    {
        const float AMOUNT = 0.1f;
        curvePoints.Clear();
        float t = 0f;
        // Steps t by 0.1, giving about eleven samples; D is then appended so the list always ends
        // on the exact end point.
        while (t <= 1.0f)
        {
            //Add vector3 to the result
            curvePoints.Add(DeCasteljausAlgorithm(A, B, C, D, t));
            //Add interval to t
            t += AMOUNT;
        }
        curvePoints.Add(D);
    }


    private static Vector3 DeCasteljausAlgorithm(Vector3 A, Vector3 B, Vector3 C, Vector3 D, float t)
    {
        //1st level LERPS
        float oneMinusT = 1f - t;
        Vector3 Q = oneMinusT * A + t * B;
        Vector3 R = oneMinusT * B + t * C;
        Vector3 S = oneMinusT * C + t * D;

        //2nd level LERPS
        Vector3 P = oneMinusT * Q + t * R;
        Vector3 Q2 = oneMinusT * R + t * S;

        //Final Lerp
        return oneMinusT * P + t * Q2;
    }
}
