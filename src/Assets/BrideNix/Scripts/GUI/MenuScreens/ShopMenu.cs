/*
 * A MenuScreen subclass whose constructor and PartSlotBuy(int) have empty bodies.
 */
using UnityEngine;

public class ShopMenu : MenuScreen
{
    public ShopMenu()
    {

    }

    public void PartSlotBuy(int _id)
    {
    }

}
