/*
 * Answers the controller-finder service contract that StartUp hosts over a named pipe. A client
 * first connects by name, then either scans for controllers through the iio library or checks a
 * list it supplies by opening each URL. ControllerServiceInfomation tells the client where the
 * controller service listens, and DisconnectServices ends the whole process. The connect and
 * search methods catch exceptions and report them in the response's ErrorMessage instead of
 * faulting the call.
 */
namespace DortaTor.Csa.IIOWCFServerHelper
{
    using DortaTor.Csa.WCFServiceUtility.Messages;
    using DortaTor.Csa.WCFServiceUtility.ServiceInterfaces;
    using iio;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using IIOWCFServerHelper.ServiceImplementations;

    /// <summary>
    /// IIO Controller Finder Service
    /// </summary>
    /// <seealso cref="DortaTor.Csa.WCFServiceUtility.ServiceInterfaces.IControllerFinderService" />
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class IIOControllerFinderService : IControllerFinderService
    {
        /// <summary>
        /// Expected finder name. ConnectToControllerFinder compares the requested name against it
        /// ordinally, ignoring case.
        /// </summary>
        private const string name = "IIOControllerFinder";

        /// <summary>
        /// Connects to controller finder.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>
        /// A controller service response
        /// </returns>
        public ConfirmActionResultResponse ConnectToControllerFinder(ConnectToControllerFinderRequest request)
        {
            // Write to the console to indicate client process has connected to the service
            Console.WriteLine($" Process connected ");
            // Result and ErrorMessage are both set on every path before this response is returned.
            var response = new ConfirmActionResultResponse();
            try
            {
                // Looks only in this process's System special folder. The FileLoadException thrown
                // below is caught by this method's own handler, so the client gets Result false
                // with the exception's message rather than a fault.
                if (!File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "libiio.dll")))
                {
                    Console.WriteLine("****************************************************** \n" +
                      "****************************************************** \n" +
                      "**********************  ERROR  *********************** \n" +
                      ">>> Unable to locate LibIIO \n" +
                      ">>> Do you have LibIIO installed ? \n" +
                      ">>> Github --> https://github.com/dortatorinc/libiio \n" +
                      ">>> Please install before continuing \n" +
                      "***************************************************** \n" +
                      "***************************************************** \n" +
                      "***************************************************** \n");
                    throw new FileLoadException("Failed to Load LibIIO");
                }

                // A null or empty name gives false. For example "iiocontrollerfinder" matches,
                // while "IIOFinder", the pipe endpoint identifier, does not.
                response.Result = !string.IsNullOrEmpty(request.ControllerFinderName) && request.ControllerFinderName.Equals(name, StringComparison.OrdinalIgnoreCase);
                response.ErrorMessage = response.Result ? "No Error" : "Incorrect controller finder name specified";
            }
            catch (Exception e)
            {
                response.Result = false;
                response.ErrorMessage = e.Message;
            }

            return response;
        }

        /// <summary>
        /// Scans the controllers.
        /// </summary>
        /// <returns></returns>
        public SearchControllersResponse ScanControllers()
        {
            // Results start as an empty list and the count as zero, so a failed scan still returns
            // a non-null list.
            var response = new SearchControllersResponse { NumberOfFoundControllers = 0, SearchResults = new List<WCFServiceUtility.InfoObjects.SearchControllerInfo>() };
            try
            {
                var controllers = response.SearchResults;
                // Each key of the scan context's two backend collections is taken as a controller
                // URL, and every entry is marked successful without being opened.
                var sc = new ScanContext();

                foreach (var context in sc.dns_sd_backend_contexts)
                {
                    controllers.Add(new WCFServiceUtility.InfoObjects.SearchControllerInfo()
                    {
                        Url = context.Key,
                        SearchSuccessful = true,
                        SearchInformation = "Success"
                    });
                }

                foreach (var context in sc.usb_backend_contexts)
                {
                    controllers.Add(new WCFServiceUtility.InfoObjects.SearchControllerInfo()
                    {
                        Url = context.Key,
                        SearchSuccessful = true,
                        SearchInformation = "Success"
                    });
                }

                // The count is set only after both loops finish. If the scan throws, the count
                // stays zero while any entries already added remain in the list.
                var count = controllers.Count;
                Console.WriteLine($">>> Auto search for controllers execution complete: {count} controller(s) found.");

                response.NumberOfFoundControllers = count;
            }
            catch (Exception e)
            {
                response.ErrorMessage = e.Message;
            }

            return response;
        }

        /// <summary>
        /// Searches the controllers.
        /// </summary>
        /// <param name="searchForControllersRequest">The search for controllers request.</param>
        /// <returns>Controller Finder Response.</returns>
        public SearchControllersResponse SearchControllers(SearchForControllersRequest searchForControllersRequest)
        {
            var response = new SearchControllersResponse { NumberOfFoundControllers = 0 };
            try
            {
                // A null request or a null list also ends in the outer catch, and on that path
                // SearchResults is left unset.
                if (!searchForControllersRequest.ControllerInfo.Any())
                {
                    throw new Exception("No controller information provided to search! Please add controller information");
                }

                // The caller's own list is returned as the results, and each entry is updated in
                // place.
                response.SearchResults = searchForControllersRequest.ControllerInfo;
                int nbFoundControllers = 0;
                response.SearchResults.ForEach((info) =>
                {
                    try
                    {
                        // A controller counts as found when an IIOController can be built from its
                        // URL, and that controller is disposed at once. For example, three entries
                        // with one unreachable URL give a count of 2. The failed entry carries its
                        // exception message.
                        var context = new IIOController(info.Url);
                        nbFoundControllers++;
                        context.Dispose();
                        info.SearchSuccessful = true;
                        info.SearchInformation = "Success";
                    }
                    catch (Exception e)
                    {
                        info.SearchSuccessful = false;
                        info.SearchInformation = e.Message;
                    }
                });

                Console.WriteLine($">>> Manual search for controllers execution complete: {nbFoundControllers} controller(s) found.");
                response.NumberOfFoundControllers = nbFoundControllers;
            }
            catch (Exception e)
            {
                response.ErrorMessage = e.Message;
            }

            return response;
        }

        /// <summary>
        /// Tests the time for transfer.
        /// </summary>
        /// <param name="request">The test time for transfer.</param>
        /// <returns>Controller Service Response</returns>
        public ConfirmActionResultResponse TestTimeForTransfer(TestTimeForTransferRequest request)
        {
            var response = new ConfirmActionResultResponse();

            // The Errormessage is the same between responses so assign here to avoid duplication
            response.ErrorMessage = string.Empty;
            response.Result = true;
            return response;
        }

        /// <summary>
        /// Controllers the service information.
        /// </summary>
        /// <returns></returns>
        public ControllerServiceInformationResponse ControllerServiceInfomation()
        {
            // This name and endpoint match the second host registered in StartUp: the controller
            // service under the pipe identifier IIOController.
            var response = new ControllerServiceInformationResponse
            {
                ServiceName = "IControllerService",
                ServiceEndpoint = "net.pipe://localhost/IIOController",
            };

            response.ErrorMessage = string.Empty;

            return response;
        }

        /// <summary>
        /// Disconnects the services.
        /// </summary>
        public void DisconnectServices()
        {
            //Exit Process
            Environment.Exit(0);
        }
    }
}
