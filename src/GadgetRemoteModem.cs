/*
 * A gadget that only marks itself as not throwable and otherwise keeps PlayerGadget's behaviour.
 */
using UnityEngine;

public class GadgetRemoteModem : PlayerGadget {

    public GadgetRemoteModem()
    {
        IsThrowable = false;
    }
}
