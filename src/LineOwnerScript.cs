/*
 * Draws dashed lines along a segment by reusing up to 30 dash renderers for each of two line
 * indices, and shows or hides a pair of animated lines that run from an old point to a car and
 * from the car to a center. Dashes are only placed in slots whose piece entry is filled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LineOwnerScript : MonoBehaviour
{
    private GameObject[,] PiecesAndLines = new GameObject[30, 2];
    public GameObject DottedPiece;
    private LineRenderer[,] LRend = new LineRenderer[30, 2];
    public UberLineAnimation lineFromCarToCenter;
    public UberLineAnimation lineFromOldToCar;

    /// <summary>
    /// Coroutine, so it must be started with StartCoroutine. It hides both lines, draws the old one
    /// from first to second, and 0.15 seconds later draws the new one from second to third.
    /// </summary>
    public IEnumerator ShowLines(Vector3 first, Vector3 second, Vector3 third)
    {
        lineFromCarToCenter.lRend.enabled = false;
        lineFromOldToCar.lRend.enabled = false;
        lineFromOldToCar.CreateOld(first, second);
        yield return new WaitForSeconds(0.15f);
        lineFromCarToCenter.CreateNew(second, third);
    }

    public void DrawDottedLine(Vector3 From, Vector3 To, int LineIndex, float FillNorm)
    {
        float PartsLength = 0.25f;
        // The dash count comes from a 0.25 nominal length. Then each dash's spacing is stretched
        // so the dashes fill the whole distance exactly. For example, a distance of 2.1 gives 8
        // parts of 0.2625 each.
        int PartsCount = Mathf.FloorToInt(Vector3.Distance(From, To) / PartsLength);
        PartsLength = Vector3.Distance(From, To) / PartsCount;
        // Segments needing more than 30 dashes are not drawn at all.
        if (PartsCount > PiecesAndLines.GetLength(0)) return;
        float FromNorm = 0f;
        float ToNorm = 0f;
        for (int i = 0; i < PartsCount; i++)
        {
            FromNorm = (float)i / (float)PartsCount;
            // FillNorm is the fraction of each part that is visible. For part i of 8 over 2.1
            // units with FillNorm 0.5, the dash runs from i/8 to i/8 + 0.0625.
            ToNorm = FromNorm + PartsLength * FillNorm / Vector3.Distance(From, To);
            Vector3 PartFrom = Vector3.Lerp(From, To, FromNorm);
            Vector3 PartTo = Vector3.Lerp(From, To, ToNorm);
            // LineIndex selects column 0 or 1 of both arrays.
            if (PiecesAndLines[i, LineIndex] != null)
            {
                LRend[i, LineIndex].SetPosition(0, PartFrom);
                LRend[i, LineIndex].SetPosition(1, PartTo);
                LRend[i, LineIndex].enabled = true;
            }
        }
    }

    public void HideAllLines()
    {
        lineFromCarToCenter.lRend.enabled = false;
        lineFromOldToCar.lRend.enabled = false;
        for (int i = 0; i < PiecesAndLines.GetLength(1); i++)
        {
            for (int j = 0; j < PiecesAndLines.GetLength(0); j++)
            {
                if (PiecesAndLines[j, i] != null)
                {
                    LRend[j, i].enabled = false;
                }
            }
        }
    }
}
