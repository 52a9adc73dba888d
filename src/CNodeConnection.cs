/*
 * Represents one directed end of a link between two nodes: the node it leaves, the node it reaches
 * and the connector guid on the leaving side. The constructor asks the global domain which kind of
 * connector that guid names and stores the answer as OutletType.
 */
using UnityEngine;

public class CNodeConnection
{
    public enum ConnectorType
    {
        Output,
        Input,
        Controller,
        Cinematic
    }

    public CNodeConnection(CNode origin, CNode destination, string outletGuid)
    {
        Origin = origin;
        Destination = destination;

        OutletGUID = outletGuid;
        // The checks run in the order Output, Cinematic, Controller, Input, so the first match
        // wins. If none match, OutletType keeps the enum default, Output.
        if (CGlobalData.Instance.Domain.GuidIsOutput(outletGuid))
        {
            OutletType = ConnectorType.Output;
        }
        else if (CGlobalData.Instance.Domain.GuidIsCinematic(outletGuid))
        {
            OutletType = ConnectorType.Cinematic;
        }
        else if (CGlobalData.Instance.Domain.GuidIsController(outletGuid))
        {
            OutletType = ConnectorType.Controller;
        }
        else if (CGlobalData.Instance.Domain.GuidIsInput(outletGuid))
        {
            OutletType = ConnectorType.Input;
        }
    }

    public CName Name
    {
        get { return CGlobalData.Instance.Domain.GetNameFromGuid(OutletGUID); }
    }

    public string OutletGUID { get; private set; }
    public ConnectorType OutletType { get; private set; }

    public CNode Origin { get;  private set; }
    public CNode Destination { get; private set; }
}
