/*
 * Wraps RadarAPIClient with one method per radar endpoint. Each method forwards its model as a
 * JSON body and returns the client's success flag. The constructor encrypts the view id with the
 * shared secret from CommonUtils and hands the result to the client, which sends it as the APIKey
 * header on every request.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ThirdRailsCore.Classes;
using ThirdRailsCore.Data.Classes;
using ThirdRailsCore.Helpers;
using ThirdRailsCore.Models;

namespace ThirdRailsCore.data.Services
{
    public class RadarDataService
    {
        private readonly RadarAPIClient _apiClient;

        /// <summary>
        /// The encryption runs once here, so the key stays fixed for this instance; a different
        /// view id needs a new service.
        /// </summary>
        public RadarDataService(string baseUrl, string viewId)
        {
            string encryptedKey = EncryptUtils.EncryptString(viewId, CommonUtils.apiSecret);

            _apiClient = new RadarAPIClient(baseUrl, encryptedKey);
        }

        public async Task<bool> PostBroadcastInfoAsync(BroadcastInfoModel broadCastInfoModel)
        {
            return await _apiClient.PostAsync("api/radar/PostBroadcastInfo", broadCastInfoModel);
        }

        public async Task<bool> PostPOISAsync(PoisModel poisModel) 
        {
            return await _apiClient.PostAsync("api/radar/PostPois", poisModel);
        }

        public async Task<bool> PostPostionAsync(PositionModel positionModel)
        {
            return await _apiClient.PostAsync("api/radar/PostLocation", positionModel);
        }

        public async Task<bool> DeletePoints(IdModel idModel)
        {
            return await _apiClient.DeleteAsync("api/radar/DeletePoints", idModel);
        }

        /// <summary>
        /// A null or empty list returns false without any request, so false can mean either nothing
        /// to send or a failed call.
        /// </summary>
        public async Task<bool> PostStationsAsync(List<StationInfo> stations)
        {
            if (stations == null || stations.Count == 0)
                return false;

            return await _apiClient.PostAsync("api/radar/PostStations", stations);
        }
    }
}
