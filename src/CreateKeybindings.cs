/*
 * Fills a UIGrid with one KeybindingRow per bindable control of the chosen group: spy, hacker or
 * misc. Start picks the control enum from the inspector field and walks its values. It keeps those
 * whose IsBindable attribute is present and true, repositions the grid and grows the background to
 * fit. Half a second later, it refreshes the enclosing scroll view.
 */
using System;
using UnityEngine;

public class CreateKeybindings : MonoBehaviour
{
    /// <summary>
    /// Inspector choice of control group; its name hides System.Type, which is why Start spells
    /// that type out in full.
    /// </summary>
    public Type type;
    public KeybindingRow rowPrefab;
    public UISprite background;

    private UIGrid grid;

    private void Awake()
    {
        grid = GetComponent<UIGrid>();
    }

    private void Start()
    {
        System.Type enumType = null;
        if (type == Type.SpyKeyBindings)
        {
            enumType = typeof (Controls.Spy);
        }
        else if (type == Type.HackerKeyBindings)
            enumType = typeof(Controls.Hacker);
        else if (type == Type.MiscKeyBindings)
            enumType = typeof(Controls.Misc);

        // Casting each index from 0 to count-1 to the enum assumes the enum's values run
        // contiguously from zero.
        int count = Enum.GetNames(enumType).Length;
        int bindable = 0;
        for (int i = 0; i < count; i++)
        {
            if (type == Type.SpyKeyBindings)
            {
                var spyKey = (Controls.Spy)i;
                Controls.IsBindable isBind = spyKey.GetAttributeOfType<Controls.IsBindable>();

                // Members without the IsBindable attribute, or with it set to false, get no row
                // and are not counted.
                if (isBind != null && isBind.Value)
                {
                    InitKeybinding(Controls.ToString(spyKey));
                    bindable++;
                }
            }
            else if (type == Type.HackerKeyBindings)
            {
                var hackerKey = (Controls.Hacker) i;
                Controls.IsBindable isBind = hackerKey.GetAttributeOfType<Controls.IsBindable>();

                if (isBind != null && isBind.Value)
                {
                    InitKeybinding(Controls.ToString(hackerKey));
                    bindable++;
                }
            }
            else if (type == Type.MiscKeyBindings)
            {
                var miscKey = (Controls.Misc)i;
                Controls.IsBindable isBind = miscKey.GetAttributeOfType<Controls.IsBindable>();

                if (isBind != null && isBind.Value)
                {
                    InitKeybinding(Controls.ToString(miscKey));
                    bindable++;
                }
            }
        }

        grid.Reposition();
        // Each bindable row adds one cell height, plus a fixed margin of 15, e.g. 6 rows with a
        // cellHeight of 40 add 255.
        background.height = Mathf.RoundToInt(background.height + bindable*grid.cellHeight + 15);
        // Invoked by method name, so renaming ResetPos would stop the call without a compile
        // error.
        Invoke("ResetPos", .5f);
    }

    private void InitKeybinding(string val)
    {
        // NGUITools.AddChild parents the copy under this object, which is why grid.Reposition in
        // Start lays the rows out.
        GameObject row = NGUITools.AddChild(gameObject, rowPrefab.gameObject);
        KeybindingRow script = row.GetComponent<KeybindingRow>();
        script.Init(val);
    }

    private void ResetPos()
    {
        UIScrollView sView = gameObject.GetComponentInParents<UIScrollView>();
        sView.UpdatePosition();
    }

    public enum Type
    {
        SpyKeyBindings,
        HackerKeyBindings,
        MiscKeyBindings
    }
}
