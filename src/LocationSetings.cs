using UnityEngine;

/// <summary>
/// Per-location menu entry; the index in GameSettings.Locations is the location number.
/// </summary>
[System.Serializable]
public class LocationSetings {

    //Имя локации
    public string Name;
    //Картинка локации
    public Sprite Image;
    //Цена локации
    public int Price;

}
