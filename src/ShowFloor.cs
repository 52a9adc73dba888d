/*
 * Drives one floor button. SetFloor stores the floor index, subscribes to FloorSelector's floor
 * events and computes the first state at once. The state comes from comparing this floor with the
 * selector's current floor and the player's floor. It selects the sprite and the label colour. A
 * click makes this floor the selected one, and OnDestroy unsubscribes.
 */
using UnityEngine;

public class ShowFloor : MonoBehaviour
{
    /// <summary>
    /// Sprite names are this prefix plus the state's enum name, plus "Hover" when hovered.
    /// </summary>
    private const string spriteRootName = "FloorSelector";
    public UILabel LabelFloor;
    public Color HasPlayerColor;
    public Color CurrentSelectedFloorColor;
    public Color OtherFloorColor;
    public int floor;
    private bool isHover;
    private FloorSelectorState floorSelectorState;
    private UISprite uiSprite;


    void Awake()
    {
        uiSprite = this.GetComponent<UISprite>();
    }

    /// <summary>
    /// NGUI sends OnClick and OnHover; setting CurrentFloor lets the selector's events update every
    /// button.
    /// </summary>
    void OnClick()
    {
        Singleton<FloorSelector>.Instance.CurrentFloor = floor;
    }

    void OnDestroy()
    {
        // Unsubscribes only when a FloorSelector instance exists.
        if (Singleton<FloorSelector>.IsInstantiated)
        {
            Singleton<FloorSelector>.Instance.FloorChangedEvent -= OnChangedFloor;
            Singleton<FloorSelector>.Instance.PlayerChangedFloorEvent -= OnChangedFloor;
        }
    }

    public void SetFloor(int i)
    {
        floor = i;
        Singleton<FloorSelector>.Instance.FloorChangedEvent += OnChangedFloor;
        Singleton<FloorSelector>.Instance.PlayerChangedFloorEvent += OnChangedFloor;
        OnChangedFloor(Singleton<FloorSelector>.Instance);
    }

    public void OnChangedFloor(FloorSelector selector)
    {
        if (floor == selector.CurrentFloor)
        {
            // E.g. floor 2 with selected floor 1 and the player on floor 2 gives UpAgent, sprite
            // "FloorSelectorUpAgent".
            floorSelectorState = selector.PlayerFloor == floor ? FloorSelectorState.CurrentAgent : FloorSelectorState.Current;
        }
        else if (floor > selector.CurrentFloor)
        {
            floorSelectorState = selector.PlayerFloor == floor ? FloorSelectorState.UpAgent : FloorSelectorState.Up;
        }
        else if (floor < selector.CurrentFloor)
        {
            floorSelectorState = selector.PlayerFloor == floor ? FloorSelectorState.DownAgent : FloorSelectorState.Down;
        }
        SetFloorIconSprite();
    }

    private void OnHover(bool isOver)
    {
        isHover = isOver;
        SetFloorIconSprite();
    }

    private void SetFloorIconSprite()
    {
        string floorIconName = spriteRootName + floorSelectorState;
        // The selected floor never shows a hover sprite.
        floorIconName = isHover && floorSelectorState != FloorSelectorState.Current && floorSelectorState != FloorSelectorState.CurrentAgent ? floorIconName + "Hover" : floorIconName;
        uiSprite.spriteName = floorIconName;

        switch (floorSelectorState)
        {
            case FloorSelectorState.Current:
                LabelFloor.color = CurrentSelectedFloorColor;
                break;
            case FloorSelectorState.CurrentAgent:
                LabelFloor.color = HasPlayerColor;
                break;
            case FloorSelectorState.Up:
            case FloorSelectorState.Down:
            case FloorSelectorState.UpAgent:
            case FloorSelectorState.DownAgent:
                LabelFloor.color = OtherFloorColor;
                break;
        }
    }

    /// <summary>
    /// The enum names form part of sprite names, so renaming a value breaks the sprite lookup.
    /// </summary>
    private enum FloorSelectorState
    {
        Up,
        Down,
        UpAgent,
        DownAgent,
        CurrentAgent,
        Current
    }

}
