using System;

/// <summary>
/// A store product: its store id, the money it buys (0 for the remove-ads product) and its label.
/// </summary>
[Serializable]
public class ProductToBuy {

	public string id;

	public int value;

	public string label;

	public string getLabel (){
		return label;
	}
}
