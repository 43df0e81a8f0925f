/*
 * Reads, registers and updates passive alarms over REST through HttpClientHelper. Every method
 * converts the DateTime of the returned alarm to the device's local time before handing it back. A
 * null result is returned unchanged.
 */
using IxvoNix.Core.Models;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.Interfaces;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace IxvoNix.Core.Services
{
    public class PassiveAlarmService : IPassiveAlarmService
    {
        public PassiveAlarmService()
        {

        }

        public async Task<PassiveAlarm> GetActivePassiveAlarmAsync(string userId)
        {
            var result = await HttpClientHelper.GetAsync<PassiveAlarm>($"passivealarms/getactive/{userId}");
            if (result != null)
            {
                // ToLocalTime treats an Unspecified or Utc value as UTC, e.g. 12:00 becomes 14:00
                // on a UTC+2 device. A value already marked Local is left as it is.
                result.DateTime = result.DateTime.ToLocalTime();
            }            

            return result;
        }

        public async Task<PassiveAlarm> RegisterAlarmAsync(PassiveAlarm passiveAlarm)
        {
            var result = await HttpClientHelper.PostAsync<PassiveAlarm>("passivealarms", passiveAlarm);
            if (result != null)
            {
                result.DateTime = result.DateTime.ToLocalTime();
            }

            return result;
        }

        public async Task<PassiveAlarm> UpdateAlarmAsync(PassiveAlarm passiveAlarm)
        {
            // The route uses passiveAlarm.Id, so only an alarm that has already been registered
            // can be updated.
            var result = await HttpClientHelper.PutAsync<PassiveAlarm>($"passivealarms/{passiveAlarm.Id}", passiveAlarm);
            if (result != null)
            {
                result.DateTime = result.DateTime.ToLocalTime();
            }

            return result;
        }

        public async Task<PassiveAlarm> GetPassiveForAlarmAsync(int alarmId)
        {
            var result = await HttpClientHelper.GetAsync<PassiveAlarm>($"passivealarms/foralarm/{alarmId}");
            if (result != null)
            {
                result.DateTime = result.DateTime.ToLocalTime();
            }

            return result;
        }
    }
}
