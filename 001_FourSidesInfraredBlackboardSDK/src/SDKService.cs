/*
 * Handles one WebSocket client session. It parses JSON text requests and answers the
 * setSubscription, setDisplay and exit commands. It also forwards blackboard input notifications
 * whose event name the client has subscribed to. Each session hooks the static
 * BoardWindowManager.InputNotify in its constructor and unhooks in OnClose, so several clients can
 * receive the same input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FourSidesInfraredBlackboardSDK.Messages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace FourSidesInfraredBlackboardSDK;

class SDKService : WebSocketBehavior
{
    public SDKService()
    {
        // The event is static, so without the matching removal in OnClose, closed sessions would
        // still be called.
        BoardWindowManager.InputNotify += BoardWindowManager_InputNotify;
    }

    /// <summary>
    /// 订阅的事件
    /// </summary>
    private List<string>? _subscribedEvents;

    /// <summary>
    /// The last event notify sent. Each new one is sent after it, so the client receives the
    /// events in the order they were raised.
    /// </summary>
    private Task _notifyTask = Task.CompletedTask;

    protected override void OnClose(CloseEventArgs e)
    {
        BoardWindowManager.InputNotify -= BoardWindowManager_InputNotify;
    }

    protected override void OnMessage(MessageEventArgs e)
    {
        if (e.IsText)
        {
            try
            {
                // With no JSON attributes on RequestMessage, keys such as type, traceId, cmd and
                // params bind by case-insensitive name; messages of any other type are ignored.
                RequestMessage request = JsonConvert.DeserializeObject<RequestMessage>(e.Data)!;
                Program.Logger.Message(e.Data, nameof(OnMessage));
                if (request.Type == "request")
                {
                    HandleRequest(request!);
                }
            }
            catch (Exception exception)
            {
                Program.Logger.Error("Handle Message Error", exception, nameof(OnMessage));
            }
        }
    }

    private void HandleRequest(RequestMessage message)
    {
        // Unknown commands are ignored and get no response.
        switch (message.Cmd)
        {
            case "setSubscription":
                HandleSetSubscription(message);
                break;
            case "setDisplay":
                HandleSetDisplay(message);
                break;
            case "exit":
                // The reply is sent first, then the process ends with code 0.
                Send(JsonConvert.SerializeObject(new ResponseMessage
                {
                    TraceID = message.TraceID
                }));
                Environment.Exit(0);
                break;
        }
    }

    private void HandleSetSubscription(RequestMessage message)
    {
        // Missing params or a missing "subscription" key yields null, and the reply then carries
        // code -1. The new list replaces any earlier one rather than merging with it.
        List<string>? subscription =
            message.Params?["subscription"]?.Values<string>().ToList();
        if (subscription != null)
        {
            _subscribedEvents = subscription;
            Send(
                JsonConvert.SerializeObject(new ResponseMessage
                {
                    TraceID = message.TraceID
                }));
        }
        else
        {
            var response = new ResponseMessage
            {
                TraceID = message.TraceID
            };
            response.Result.Code = -1;
            Send(
                JsonConvert.SerializeObject(response));
        }
    }

    private void HandleSetDisplay(RequestMessage message)
    {
        // Params id must be a monitor device name as GetMonitorInfo reports it. The result code is
        // 0 when the window is shown or already open, -1 when creating it failed, and -2 when no
        // monitor matched. A missing params object throws, and OnMessage logs it without sending a
        // reply.
        int result = BoardWindowManager.ShowBlackboardWindow((string)message.Params!["id"]!);
        var response = new ResponseMessage
        {
            TraceID = message.TraceID
        };
        response.Result.Code = result;
        Send(
            JsonConvert.SerializeObject(response));
    }

    private void BoardWindowManager_InputNotify(object? sender, InputNotifyDataEventArgs e)
    {
        // Filters by event name: with subscription down and up, a move notification is dropped.
        // Before any setSubscription, nothing is sent.
        if (_subscribedEvents != null && _subscribedEvents.Contains(e.Data!.Event!))
        {
            // TaskScheduler.Default runs the send on the thread pool rather than the UI thread
            // that raised the event.
            _notifyTask = _notifyTask.ContinueWith(_ =>
            {
                // Sent as type eventNotify with a traceId and data holding event, id, action,
                // coordinatePoint as an x, y array, and scope.
                Send(JsonConvert.SerializeObject(new EventNotifyMessage()
                {
                    Data = JObject.FromObject(e.Data)
                }));
            }, TaskScheduler.Default);
        }
    }
}
