using System;

/// <summary>A store product; value is the money it buys (0 for the remove-ads product).</summary>
[Serializable]
public class ProductToBuy {

	public string id;

	public int value;

	public string label;

	public string getLabel (){
		return label;
	}
}
