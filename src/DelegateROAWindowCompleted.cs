/*
 * Declares a callback type that hands a RoaStatus to its handler when the ROA window completes.
 */
using RealmMgmtManaged.UserManagement;
using ROAHelper.Model;
using ROAHelper.Utils;
using SetUp.QIM;
using SetUp.Utils;
using static RealmMgmtManaged.UserManagement.ProxyToQB;

namespace RealmMgmtManaged
{
    public delegate void DelegateROAWindowCompleted(RoaStatus status);
}
