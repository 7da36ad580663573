/*
 * A ScrolledArea with no added behavior, giving the shop its drag scrolling.
 */
using UnityEngine;

public class ShopPanel : ScrolledArea {
	
}
