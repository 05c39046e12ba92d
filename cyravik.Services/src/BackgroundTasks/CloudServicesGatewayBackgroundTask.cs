/*
 * Declares an empty public class in the background-tasks namespace; it has no fields, properties
 * or methods, so the code here adds no behaviour of its own.
 */
using System.Collections.Concurrent;
using Microsoft.Graph;
using Microsoft.Identity.Client;
using Microsoft.Graph.Communications.Calls;
using Microsoft.Graph.Communications.Calls.Item.AddLargeGalleryView;
using Microsoft.Graph.Drives;
using Microsoft.Graph.DataPolicyOperations;
using NHibernate;
using Microsoft.Kiota.Abstractions.Authentication;
using Azure.Identity;
using Microsoft.Graph.Models;
using System.Xml.Serialization;

namespace cyravik.Services.BackgroundTasks
{
    public class CloudServicesGatewayBackgroundTask
    {
    }
}
