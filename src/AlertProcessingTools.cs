/*
 * Builds the list of the printer's current alerts by wrapping each row of the mapper's alert table
 * in an AlertToken. All tokens share one supplies-status processor and the device's string
 * factory. The device must hold objects named XmlObjectManager and ViewProcessor.
 */
using System.Collections;
using Com.HP.App.HPToolkit;
using Com.HP.App.HPToolkit.HPDevice;
using Com.HP.HPXML;
using Com.HP.HPXML.Mapper;

namespace Com.HP.App.Alerts
{
    /// <summary>The alerts a printer reports now, one LEDM token each.</summary>
    public class AlertProcessingTools
    {
        public AlertProcessingTools(LedmAlertsUiElementMapper mapper, Device device)
        {
            ActualAlerts = new ArrayList();
            AlertTableData[] table = mapper.AlertTable;
            // A null table leaves ActualAlerts empty but not null, and the device lookups are then
            // never made.
            if (table != null)
            {
                SuppliesStatusArrayProcessor ssap = new SuppliesStatusArrayProcessor((XmlObjectManager)device["XmlObjectManager"]);
                StringFactory strings = ((ViewProcessor)device["ViewProcessor"]).StringFactory;
                foreach (AlertTableData alert in table)
                {
                    ActualAlerts.Add(new AlertToken(alert, ssap, strings));
                }
            }
        }

        public ArrayList ActualAlerts { get; private set; }
    }
}
