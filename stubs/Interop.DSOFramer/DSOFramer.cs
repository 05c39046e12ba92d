// Stand-in for the DSOFramer COM interop types (no registry serves them): the two enums the viewer sets.
namespace DSOFramer
{
    public enum dsoBorderStyle
    {
        dsoBorderNone = 0,
        dsoBorderFlat = 1,
        dsoBorder3D = 2,
        dsoBorder3DThin = 3
    }

    public enum dsoActivationPolicy
    {
        dsoDefaultBehavior = 0,
        dsoKeepUIActiveOnAppDeactive = 1,
        dsoCompatibleWithMSOffice = 2,
        dsoIPDeactivateOnCompChange = 4,
        dsoDisableUIActivation = 8
    }
}
