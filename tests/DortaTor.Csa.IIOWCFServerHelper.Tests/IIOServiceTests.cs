/*
 * Calls the IIO finder and controller services in process and checks their responses. BoardUri
 * points libiio at the iio-context.xml in the application base directory, which by these
 * assertions describes one device with one attribute and one input channel; NoBoardUri names an
 * address with nothing behind it, so each service's failure path runs against it. Failures come
 * back as text in the response, not as exceptions.
 */
namespace DortaTor.Csa.IIOWCFServerHelper.Tests
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.ServiceModel.Description;
    using DortaTor.Csa.IIOWCFServerHelper.IIOInfoObjects;
    using DortaTor.Csa.IIOWCFServerHelper.ServiceImplementations;
    using DortaTor.Csa.WCFServiceUtility.InfoObjects;
    using DortaTor.Csa.WCFServiceUtility.Messages;
    using Xunit;

    // The program hosts these services on net.pipe, which no Mono client can call: the tests call the
    // service classes directly. libiio builds the board's context from iio-context.xml ("xml:" URI);
    // "ip:127.0.0.1" is this machine, where no IIO daemon answers. ScanControllers is not run: its
    // DNS-SD browse would reach beyond this machine.
    public class IIOServiceTests
    {
        /// <summary>
        /// Built from the base directory so the file is found wherever the test runner starts.
        /// </summary>
        private static readonly string BoardUri = "xml:" + Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "iio-context.xml");
        private const string NoBoardUri = "ip:127.0.0.1";

        [Fact]
        public void Finder_SearchControllers_FindsReachableContextsOnly()
        {
            var request = new SearchForControllersRequest
            {
                ControllerInfo = new List<SearchControllerInfo> { new SearchControllerInfo { Url = BoardUri }, new SearchControllerInfo { Url = NoBoardUri } },
            };

            var response = new IIOControllerFinderService().SearchControllers(request);

            Assert.Null(response.ErrorMessage);
            Assert.Equal(1, response.NumberOfFoundControllers);
            // One result per address, in request order: the XML context succeeds, the unreachable
            // address fails and its message names the URI.
            Assert.Equal(new[] { true, false }, response.SearchResults.Select(r => r.SearchSuccessful));
            Assert.Equal("Success", response.SearchResults[0].SearchInformation);
            Assert.Contains("ip:127.0.0.1", response.SearchResults[1].SearchInformation);
        }

        [Fact]
        public void Finder_SearchControllers_WithoutAddresses_ReportsError()
        {
            // An empty address list yields an error message and zero found controllers rather than
            // an exception.
            var response = new IIOControllerFinderService().SearchControllers(new SearchForControllersRequest { ControllerInfo = new List<SearchControllerInfo>() });

            Assert.Equal(0, response.NumberOfFoundControllers);
            Assert.StartsWith("No controller information provided", response.ErrorMessage);
        }

        [Fact]
        public void Controller_GetControllerInformation_DescribesContextAndSurvivesTheWire()
        {
            ControllerInformationResponse response;
            // The service is disposable, so it is disposed before the response is checked.
            using (var service = new IIOControllerService())
            {
                response = service.GetControllerInformation(new GetControllerInformationRequest { ControllerIdentifier = BoardUri });
            }

            // The response goes through WCF's message serializer as it would to a client.
            var converter = TypedMessageConverter.Create(typeof(ControllerInformationResponse), "GetControllerInformation");
            // Round-tripping through ToMessage and FromMessage means the assertions see only what
            // survives serialization, such as the attribute dictionary and the channel's data
            // format fields.
            response = (ControllerInformationResponse)converter.FromMessage(converter.ToMessage(response));

            Assert.Null(response.ErrorMessage);
            Assert.Equal("xml", response.ConnectionType);
            Assert.Equal("Test board", response.ContextInformation.Description);
            Assert.Equal("test carrier", response.ContextInformation.AttributesInfo["hw_carrier"]);
            var device = Assert.Single(response.ContextInformation.DevicesInfo);
            Assert.Equal(("iio:device0", "ad7291"), (device.ID, device.Name));
            Assert.Equal("sampling_frequency", Assert.Single(device.AttributesInfo).Name);
            var channel = Assert.Single(device.ChannelsInfo);
            Assert.Equal(("voltage0", false, 0L), (channel.ID, channel.Output, channel.Index));
            Assert.Equal("in_voltage0_raw", Assert.Single(channel.AttributesInfo).FileName);
            // Length 16, 12 bits and unsigned, as the XML context declares the channel.
            Assert.Equal((16u, 12u, false), (channel.DataFormat.length, channel.DataFormat.bits, channel.DataFormat.is_signed));
        }

        [Fact]
        public void Controller_WithoutBoardOrDevice_ReportsErrors()
        {
            using (var service = new IIOControllerService())
            {
                // The failed connection is reported in ErrorMessage, with no context information.
                var noBoard = service.GetControllerInformation(new GetControllerInformationRequest { ControllerIdentifier = NoBoardUri });
                Assert.Equal("Failed to set controller ip:127.0.0.1", noBoard.ErrorMessage);
                Assert.Null(noBoard.ContextInformation);

                var noDevice = service.ReadDeviceParameter(new ReadDeviceParameterRequest
                {
                    TransactionInfo = new DeviceParameterTransactionInfo { ControllerIdentifier = BoardUri, IsRegisterTransaction = true, DeviceName = "ad9081", RegisterAddress = 0x10 },
                });
                // The board context holds only ad7291, so a register read on ad9081 fails with
                // this message and no result.
                Assert.Equal("Read Operation Failed!  No Device named ad9081 in current context", noDevice.ErrorMessage);
                Assert.Null(noDevice.Result);
            }
        }
    }
}
