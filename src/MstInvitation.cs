/*
 * Looks up an invitation by id in Mst.Instance.mstInvitations and returns null when none matches.
 */
using System;

public class MstInvitation : BaseModel
{
    public int? invitation_count;
    public bool receive_invitation;

    public static MstInvitation FindByID(int id)
    {
        return Array.Find(Mst.Instance.mstInvitations, invitation => invitation.id == id);
    }
}
