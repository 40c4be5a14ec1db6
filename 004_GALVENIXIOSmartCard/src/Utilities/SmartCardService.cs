using System;
using System.ServiceProcess;

using GALVENIX.IO.SmartCard.ExceptionTypes;

namespace GALVENIX.IO.SmartCard.Utilities
{
    /// <summary>
    /// internal PCSC SmartCard apis
    /// </summary>
    internal static class SmartCardService
    {
        /// <summary>
        /// One controller is shared by every caller for the life of the process.
        /// </summary>
        static readonly ServiceController serviceController;

        /// <summary>
        /// Service name handed to ServiceController as it stands; changing it points every call at
        /// a different service.
        /// </summary>
        private const string SERVICE_NAME = "Smart Card";

        static SmartCardService()
        {
            serviceController = new ServiceController(SERVICE_NAME);
        }

        /// <summary>
        /// Gets the SmarCardService status
        /// </summary>
        /// <returns>SmartCard service status</returns>
        private static bool GetStatus()
        {
            bool status = false;
            serviceController.Refresh();

            // Every status other than Running, pending states included, is reported as false.
            if (serviceController.Status.Equals(ServiceControllerStatus.Running))
            {
                status = true;
            }

            return status;
        }

        /// <summary>
        /// SmartCard.IO.Utilities.SmartCardService.Status 
        /// </summary>
        public static bool Status
        {
            get { return GetStatus(); }
        }

        /// <summary>
        /// Starts the SmartCard service process,if already running then it will be return.
        /// </summary>
        public static void Start()
        {
            try
            {
                serviceController.Refresh();
                // Only a fully stopped service is started; a service in any pending state is left
                // as it is and Start returns at once.
                if (serviceController.Status.Equals(ServiceControllerStatus.Stopped))
                {
                    serviceController.Start();
                    // WaitForStatus has no timeout here, so Start blocks until the service reaches
                    // Running.
                    serviceController.WaitForStatus(ServiceControllerStatus.Running);
                }
            }
            catch (InvalidOperationException ex)
            {
                // -1 stands in for a code because the failure came from the service controller,
                // not from a smart card call.
                throw new SmartcardException(ex.Message, -1L);
            }
        }

        /// <summary>
        /// Stops the SmartCard service process,if already stoped then it will be return.
        /// </summary>
        public static void Stop()
        {
            try
            {
                serviceController.Refresh();
                // Only a running service is stopped; paused or pending services are left alone.
                if (serviceController.Status.Equals(ServiceControllerStatus.Running))
                {
                    serviceController.Stop();
                    // Blocks with no timeout until the service reports Stopped.
                    serviceController.WaitForStatus(ServiceControllerStatus.Stopped);
                }
            }
            catch (InvalidOperationException ex)
            {
                throw new SmartcardException(ex.Message, -1L);
            }
        }
    }
}
