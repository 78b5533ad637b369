/*
 * Keeps one ProductionBattleEventGateway on the scene singleton and disposes it before creating a
 * replacement.
 */
using UnityEngine;

public class BattleEventGatewayController : SingletonMonoBehaviour<BattleEventGatewayController>
{
    ProductionBattleEventGateway gateway;

    public ProductionBattleEventGateway Gateway
    {
        get
        {
            return gateway;
        }
    }

    public void Init(bool online)
    {
        // Disposing first means a repeated Init releases the old gateway's subscriptions before
        // the new one starts.
        Dispose();
        gateway = new ProductionBattleEventGateway(online);
    }

    public void Dispose()
    {
        if (gateway != null)
        {
            gateway.Dispose();
            gateway = null;
        }
    }
}
