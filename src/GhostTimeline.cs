/*
 * Draws all ghost lines as one discrete Vectrosity line, using two points per segment and up to
 * maxSegments segments. Render culls the oldest entries, copies each line's anchor positions and
 * colour, and zeroes the unused slots.
 */
using UnityEngine;
using Vectrosity;
using System.Collections.Generic;

public class GhostTimeline : MonoBehaviour {
	public Material lineMaterial;
	Vectrosity.VectorLine line;
	public int maxSegments = 100;
	public float width = 2;
	public float growFactor = 1.1f;

	
	public AnimationCurve fadeEase;
	public AnimationCurve growEase;
	
	void Awake () { 
		line = new VectorLine("Ghost Timeline Line", new Vector3[maxSegments*2], lineMaterial, width, LineType.Discrete);
		line.AddNormals();
		line.AddTangents();
	}

	public void Render (List<GhostLine> lineData) {
		int breaker = 100;
		int count = 0;
		// Progress depends on a Killed handler removing lineData[0]; after 100 passes the loop
		// warns and stops.
		while(lineData.Count > maxSegments) {
			if(count++ > breaker) {
				Debug.LogWarning("While loop stuck");
				break;
			}

			lineData[0].Kill();
        }
		
		for (int i = 0; i < maxSegments; i++) {
			int j = i*2;
			if(i < lineData.Count) {
				lineData[i].Render();
				line.points3[j] = lineData[i].anchorA.Position;
				line.points3[j+1] = lineData[i].anchorB.Position;
				line.SetColor(lineData[i].Color, i);
			} else {
				// Unused slots collapse to zero length, so their magenta colour does not show.
				line.points3[j] = line.points3[j+1] = Vector3.zero;
                line.SetColor(Color.magenta, i);
            }
		}
        
		line.Draw3D();

    }

	public void Reset() {
        line.ZeroPoints();
        line.Draw3D();

    }
}
