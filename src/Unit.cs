/*
 * Tracks how dirty a character gets. Each contact with a Water trigger raises the alpha of the
 * current part's second material and drains the puddle by the same amount. When a part becomes
 * opaque, dirt moves to the next part. Once every part is opaque, the next contact ends the game.
 */
using System.Collections.Generic;
using UnityEngine;

public class Unit : MonoBehaviour {
    public SkinnedMeshRenderer[] meshes;
    public List<SkinnedMeshRenderer> freshParts = new List<SkinnedMeshRenderer>();

    public int indexFreshPart;
    public float dirtyValue;
    public bool jump;

	// Use this for initialization
	void Start () {
        SetFreshParts();

	}
	
    public void SetFreshParts()
    {
        for(int i =0 ; i < meshes.Length ; i++)
        {
            // Parts are appended without clearing the list, so calling this again adds duplicates.
            freshParts.Add(meshes[i]);
        }
    }

    public void MakeDirty(float value)
    {
        if (indexFreshPart < freshParts.Count)
        {
            // Each mesh needs at least two materials. For example, a dirtyValue of 0.25 starting
            // at alpha 0 takes four contacts to fill one part.
            Color colorToSet = freshParts[indexFreshPart].materials[1].color;
            colorToSet = new Color(colorToSet.r, colorToSet.g, colorToSet.b, colorToSet.a + value);
            freshParts[indexFreshPart].materials[1].color = colorToSet;

            if (colorToSet.a >= 1)
                indexFreshPart++;
        }
        else
        {
            // GameOver is reached only on a contact after the last part is already opaque.
            EpicGame.Instance.GameOver();
        }

    }

    private void OnTriggerEnter(Collider col)
    {
        if(col.CompareTag("Water"))
        {
            MakeDirty(dirtyValue);
            if (col.GetComponent<DirtyPuddle>())
            {
                // With energy 1 and a dirtyValue of 0.25, the puddle disappears on the fourth
                // contact.
                col.GetComponent<DirtyPuddle>().ResizePuddle(dirtyValue);
            }
        }
    }
}
