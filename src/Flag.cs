/*
 * A victim that each of two player colors can collect once, tinting that color's flag sprite.
 * clear resets every flag to white and clears the collected marks.
 */
using UnityEngine;

public class Flag : Victim {

  public PackedSprite[] flags;
  /// <summary>
  /// Indexed by the chopper's playerColor cast to int, so only the values 0 and 1 fit.
  /// </summary>
  protected bool[] collected = new bool[2];
  protected Color[] collectedColors = new Color[] { Color.red, Color.blue };

  public override void setCollected(Chopper chop)
  {
    int colorIndex = (int)chop.playerColor;
    collected[colorIndex] = true;
    flags[colorIndex].SetColor(collectedColors[colorIndex]);
  }

  public override bool canBeCollected(Chopper chop)
  {
    return collected[(int)chop.playerColor] == false;
  }
	
	// Update is called once per frame
	void Update () {
	
	}

  public override void clear()
  {
    base.clear();
    for (int i = 0; i < flags.Length; i++)
    {
      flags[i].SetColor(Color.white);
    }
    for (int i = 0; i < collected.Length; i++)
    {
      collected[i] = false;
    }
  }
}
