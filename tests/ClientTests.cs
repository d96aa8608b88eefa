using System;
using System.Collections.Generic;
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
        private static readonly List<StubPlace> Places = new List<StubPlace>
        {
            new StubPlace("Bath Spa", 51.3776, -2.3571, true),
            new StubPlace("Bath Spa", 51.3800, -2.3600, false),
            new StubPlace("Chippenham", 51.4624, -2.1154, true),
            new StubPlace("Swindon", 51.5600, -1.7800, false)
        };

        [Fact]
        public async Task Radar_PostsBroadcastPoisPositionsStationsAndDeletesPoints()
        {
            using (var radar = new RadarServerStub(TestFiles.FreePort()))
            {
                var service = new RadarDataService(radar.BaseAddress, "view-1");
                Assert.True(await service.PostBroadcastInfoAsync(new BroadcastInfoModel { ID = "u1", TrainNumber = "1A00" }));
                Assert.True(await service.PostPOISAsync(new PoisModel { ID = "u1", Pois = "[]" }));
                Assert.True(await service.PostPostionAsync(new PositionModel { ID = "u1", X = 51.5, Y = -0.1, Weather = new LiveWeatherModel { FogMode = "NoFog" } }));
                Assert.True(await service.PostPostionAsync(new PositionModel { ID = "u2", X = 52.5, Y = -1.1 }));
                Assert.False(await service.PostStationsAsync(new List<StationInfo>()));
                Assert.True(await service.PostStationsAsync(new List<StationInfo> { new StationInfo { Key = "BTH", Name = "Bath Spa", Lat = 51.3776, Lon = -2.3571, AliasGroup = 3 } }));

                Assert.Equal(EncryptUtils.EncryptString("view-1", CommonUtils.apiSecret), radar.LastApiKey);
                Assert.Equal("1A00", (string)radar.BroadcastInfos["u1"]["TrainNumber"]);
                Assert.Equal("[]", (string)radar.Pois["u1"]["Pois"]);
                Assert.Equal("NoFog", (string)radar.Positions[0]["Weather"]["FogMode"]);
                Assert.Equal(3, (int)radar.Stations["BTH"]["AliasGroup"]);

                Assert.True(await service.DeletePoints(new IdModel { ID = "u1" }));
                Assert.Equal("u2", (string)Assert.Single(radar.Positions)["ID"]);

                Assert.False(await new RadarDataService(radar.BaseAddress + "v2/", "view-1").PostPOISAsync(new PoisModel { ID = "u1" }));
            }
        }

        [Fact]
        public async Task RouteX_PostsRideAndReadsDetection()
        {
            using (var routeX = new RouteXServerStub(TestFiles.FreePort(), Places))
            {
                var request = new RouteXActivityRequest
                {
                    Distance = 12.5,
                    Source = "logbook",
                    Points = new List<RouteXTrackPointModel>
                    {
                        new RouteXTrackPointModel { Lat = 51.3777, Lon = -2.3572, Time = new DateTime(2024, 3, 5, 14, 0, 0), Speed = 0 },
                        new RouteXTrackPointModel { Lat = 51.42, Lon = -2.24, Time = new DateTime(2024, 3, 5, 14, 5, 0) },
                        new RouteXTrackPointModel { Lat = 51.4625, Lon = -2.1155, Time = new DateTime(2024, 3, 5, 14, 12, 0), Speed = 3 }
                    }
                };

                RouteXActivityResponse response = await new RouteXClient(routeX.BaseAddress + "api/rides").PostActivityAsync(request);
                Assert.Equal(1, response.RideTrackId);
                Assert.Equal(2, response.StationsDetected);
                Assert.Equal(1, response.SegmentsCreated);
                Assert.Equal("logbook", (string)Assert.Single(routeX.Rides)["Source"]);
            }

            using (var radar = new RadarServerStub(TestFiles.FreePort()))
            {
                await Assert.ThrowsAsync<HttpRequestException>(() => new RouteXClient(radar.BaseAddress).PostActivityAsync(new RouteXActivityRequest()));
            }
        }

        [Fact]
        public async Task GeoCoder_FindsStationFallsBackToPlaceAndReverses()
        {
            using (var nominatim = new NominatimStub(TestFiles.FreePort(), Places))
            {
                var geoCoder = new GeoCoderService(nominatim.BaseAddress);
                Location station = await geoCoder.FindStationAsync("Bath Spa");
                Assert.Equal(51.3776, station.Lat);
                Assert.Equal(-2.3571, station.Long);
                Assert.Equal(51.56, (await geoCoder.FindStationAsync("Swindon")).Lat);
                Assert.Null(await geoCoder.FindStationAsync("Nowhere"));
                Assert.Equal("Chippenham", await geoCoder.ReverseGeocodeAsync(51.46, -2.11));
            }

            using (var nominatim = new NominatimStub(TestFiles.FreePort(), new List<StubPlace>()))
            {
                var error = await Assert.ThrowsAsync<Exception>(() => new GeoCoderService(nominatim.BaseAddress).ReverseGeocodeAsync(51.46, -2.11));
                Assert.Equal("Invalid reverse geocoding response.", error.Message);
            }
        }
    }
}
