/*
 * Draws a line with a four-barbed arrow head at its end, either through Gizmos or through Debug.
 * Each public overload draws the shaft itself, then passes the start point, the start-to-end
 * vector and a color to DrawArrowEnd, which builds the barbs and draws them with the same API. The
 * overloads without a color take the head color from the current Gizmos.color.
 */
using UnityEngine;

public static class DrawLineArrow
{
	public static void ForGizmo(Vector3 pos, Vector3 endPos, float arrowHeadLength = 0.25f, float arrowHeadAngle = 20.0f)
	{
		Gizmos.DrawLine(pos,endPos);

        DrawArrowEnd(
	        gizmos: true, 
	        pos: pos, 
	        direction: endPos-pos, 
	        color: Gizmos.color,
			arrowHeadLength: arrowHeadLength,
			arrowHeadAngle: arrowHeadAngle
        );
	}

    public static void ForGizmo(Vector3 pos, Vector3 endPos, Color color, float arrowHeadLength = 0.25f, float arrowHeadAngle = 20.0f)
    {
        // The shaft is drawn before DrawArrowEnd sets Gizmos.color, so it uses whatever color was
        // current, and Gizmos.color stays set to the given color after the call.
        Gizmos.DrawLine(pos, endPos);

        DrawArrowEnd(
        	gizmos: true,
        	pos: pos, 
        	direction: endPos-pos, 
        	color: color,
			arrowHeadLength: arrowHeadLength,
			arrowHeadAngle: arrowHeadAngle
        );
    }

	public static void ForDebug(Vector3 pos, Vector3 endPos, float arrowHeadLength = 0.25f, float arrowHeadAngle = 20.0f)
	{
		Debug.DrawLine(pos,endPos);

        DrawArrowEnd(
	        gizmos: false, 
	        pos: pos, 
	        direction: endPos-pos, 
	        color: Gizmos.color,
			arrowHeadLength: arrowHeadLength,
			arrowHeadAngle: arrowHeadAngle
        );
	}

    public static void ForDebug(Vector3 pos, Vector3 endPos, Color color, float arrowHeadLength = 0.25f, float arrowHeadAngle = 20.0f)
    {
        Debug.DrawLine(pos, endPos, color);

        DrawArrowEnd(
        	gizmos: false,
        	pos: pos, 
        	direction: endPos-pos, 
        	color: color,
			arrowHeadLength: arrowHeadLength,
			arrowHeadAngle: arrowHeadAngle
        );
    }

    private static void DrawArrowEnd(bool gizmos, Vector3 pos, Vector3 direction, Color color, float arrowHeadLength = 0.25f, float arrowHeadAngle = 20.0f)
    {
        // A zero vector has no look rotation, so when start and end coincide the head is skipped
        // and only the zero-length shaft is drawn.
        if (direction == Vector3.zero)
        {
            return;
        }

        // Each barb starts as Vector3.back, pointing back along the shaft, is tilted by
        // arrowHeadAngle about local X (right, left) or local Y (up, down), then turned into the
        // shaft's frame. Example: origin to (0,0,2) with the defaults gives right of about
        // (0,0.34,-0.94), a barb from (0,0,2) to about (0,0.09,1.77).
        Vector3 right = Quaternion.LookRotation(direction)
                                * Quaternion.Euler(arrowHeadAngle, 0, 0)
                                * (Vector3.back);
        Vector3 left = Quaternion.LookRotation(direction)
                                * Quaternion.Euler(-arrowHeadAngle, 0, 0)
                                * (Vector3.back);
        Vector3 up = Quaternion.LookRotation(direction)
                                * Quaternion.Euler(0, arrowHeadAngle, 0)
                                * (Vector3.back);
        Vector3 down = Quaternion.LookRotation(direction)
                                * Quaternion.Euler(0, -arrowHeadAngle, 0)
                                * (Vector3.back);
 

        if (gizmos)
        {
            Gizmos.color = color;
            // Every barb starts at pos + direction, which is endPos, and is exactly
            // arrowHeadLength long because the rotated vectors keep unit length.
            Gizmos.DrawRay(pos + direction, right * arrowHeadLength);
		    Gizmos.DrawRay(pos + direction, left * arrowHeadLength);
		    Gizmos.DrawRay(pos + direction, up * arrowHeadLength);
		    Gizmos.DrawRay(pos + direction, down * arrowHeadLength);
        }
        else
        {
            Debug.DrawRay(pos + direction, right * arrowHeadLength, color);
            Debug.DrawRay(pos + direction, left * arrowHeadLength,  color);
            Debug.DrawRay(pos + direction, up * arrowHeadLength,    color);
            Debug.DrawRay(pos + direction, down * arrowHeadLength,  color);
        }
    }
}
