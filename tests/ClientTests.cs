using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using ThirdRailsCore.Classes;
using ThirdRailsCore.Clients;
using ThirdRailsCore.data.Services;
using ThirdRailsCore.Helpers;
using ThirdRailsCore.Models;
using ThirdRailsStubs;
using Xunit;

namespace ThirdRails.Tests
{
    public class ClientTests
    {
        [Fact]
        public async Task Radar_PostsBroadcastPoisPositionsStationsAndDeletesPoints()
        {
            // The service is built outside the using block so it can still be called after the
            // stub is disposed.
            var radar = new RadarServerStub(TestFiles.FreePort());
            var service = new RadarDataService(radar.BaseAddress, "view-1");
            using (radar)
            {
                Assert.True(await service.PostBroadcastInfoAsync(new BroadcastInfoModel { ID = "u1", TrainNumber = "1A00" }));
                Assert.True(await service.PostPOISAsync(new PoisModel { ID = "u1", Pois = "[]" }));
                Assert.True(await service.PostPostionAsync(new PositionModel { ID = "u1", X = 51.5, Y = -0.1, Weather = new LiveWeatherModel { FogMode = "NoFog" } }));
                // An empty station list is expected to give false, while the one-station list
                // below gives true.
                Assert.False(await service.PostStationsAsync(new List<StationInfo>()));
                Assert.True(await service.PostStationsAsync(new List<StationInfo> { new StationInfo { Key = "BTH", Name = "Bath Spa", Lat = 51.3776, Lon = -2.3571, AliasGroup = 3 } }));
                Assert.True(await service.DeletePoints(new IdModel { ID = "u1" }));

                // Received keeps requests in arrival order; dropping the first 11 characters of
                // each path leaves the action name, so this checks both which endpoints were hit
                // and their order.
                Assert.Equal(new[] { "PostBroadcastInfo", "PostPois", "PostLocation", "PostStations", "DeletePoints" }, radar.Received.Select(n => ((string)n["Path"]).Substring(11)));
                // Every request must carry the view id encrypted with CommonUtils.apiSecret, not
                // the plain id.
                Assert.All(radar.Received, n => Assert.Equal(EncryptUtils.EncryptString("view-1", CommonUtils.apiSecret), (string)n["ApiKey"]));
                Assert.Equal("1A00", (string)radar.Received[0]["Body"]["TrainNumber"]);
                Assert.Equal("[]", (string)radar.Received[1]["Body"]["Pois"]);
                Assert.Equal("NoFog", (string)radar.Received[2]["Body"]["Weather"]["FogMode"]);
                // The stations body is a JSON array, hence the [0] index.
                Assert.Equal(3, (int)radar.Received[3]["Body"][0]["AliasGroup"]);
                Assert.Equal("u1", (string)radar.Received[4]["Body"]["ID"]);
            }

            // This runs after the stub has been disposed, so the client is expected to return
            // false rather than throw.
            Assert.False(await service.PostPOISAsync(new PoisModel { ID = "u1" }));
        }

        [Fact]
        public async Task RouteX_CountsStopsAndSegmentsOfTheRide()
        {
            using (var routeX = new RouteXServerStub(TestFiles.FreePort()))
            {
                var client = new RouteXClient(routeX.BaseAddress + "api/rides");
                var request = new RouteXActivityRequest { Distance = 12.5, Source = "logbook", Simulator = "TSW", Points = new List<RouteXTrackPointModel>() };
                // The stub counts a run of zero speeds as one stop, and a null speed does not
                // count as stopped: 0,0 | 30, null | 0 | 45 | 0,0 gives 3 stops and so 2 segments.
                foreach (double? speed in new double?[] { 0, 0, 30, null, 0, 45, 0, 0 })
                {
                    // Using the current point count as the minute gives each point a time one
                    // minute after the previous one.
                    request.Points.Add(new RouteXTrackPointModel { Lat = 51.4, Lon = -2.2, Time = new DateTime(2024, 3, 5, 14, request.Points.Count, 0), Speed = speed });
                }

                RouteXActivityResponse response = await client.PostActivityAsync(request);
                Assert.Equal(1, response.RideTrackId);
                Assert.Equal(3, response.StationsDetected);
                Assert.Equal(2, response.SegmentsCreated);
                // The stub's ride id counter goes up on every accepted ride, so the same request
                // posted again gets id 2.
                Assert.Equal(2, (await client.PostActivityAsync(request)).RideTrackId);

                // With no points the stub answers 400, which the client is expected to raise as
                // HttpRequestException.
                await Assert.ThrowsAsync<HttpRequestException>(() => client.PostActivityAsync(new RouteXActivityRequest()));
            }
        }

        [Fact]
        public async Task GeoCoder_FindsStationFallsBackToPlaceAndReverses()
        {
            using (var nominatim = new NominatimStub(TestFiles.FreePort()))
            {
                var geoCoder = new GeoCoderService(nominatim.BaseAddress);
                Location station = await geoCoder.FindStationAsync("Swindon");
                Assert.Equal(51.5655, station.Lat);
                Assert.Equal(-1.7855, station.Long);
                Assert.Equal(51.608, (await geoCoder.FindStationAsync("Didcot")).Lat);
                Assert.Null(await geoCoder.FindStationAsync("Nowhere"));
                Assert.Equal("Chippenham, Cocklebury Road, Chippenham, England, United Kingdom", await geoCoder.ReverseGeocodeAsync(51.46, -2.11));
            }
        }
    }
}
