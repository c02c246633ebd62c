/*
 * Serves one WebSocket client. It answers JSON requests that set which touch events the client
 * wants or that exit the process, and it pushes each matching touch notification as an event
 * message. The constructor subscribes to the static BoardWindowManager.InputNotify and OnClose
 * unsubscribes, so a connection receives notifications, filtered by its own subscription list, for
 * as long as it is open.
 */
using FourSidesInfraredBlackboardSDK.Messages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace FourSidesInfraredBlackboardSDK
{
    class SDKService : WebSocketBehavior
    {
        /// <summary>
        /// Starts empty, so nothing is pushed until the client sends setSubscription.
        /// </summary>
        List<string> _subscribedEvents = new List<string>();

        /// <summary>
        /// The last event notify sent; each new one is sent after it, so the client receives the
        /// events in the order they were raised.
        /// </summary>
        Task _notifyTask = Task.CompletedTask;

        public SDKService()
        {
            BoardWindowManager.InputNotify += BoardWindowManager_InputNotify;
        }

        protected override void OnClose(CloseEventArgs e)
        {
            BoardWindowManager.InputNotify -= BoardWindowManager_InputNotify;
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            if (!e.IsText)
            {
                return;
            }

            try
            {
                RequestMessage? request = JsonConvert.DeserializeObject<RequestMessage>(e.Data);
                Program.Logger.Message(e.Data, nameof(OnMessage));
                // Malformed JSON or a null result ends in the catch and is only logged; messages
                // whose type is not "request" are ignored without a reply.
                if(request!.Type == "request")
                {
                    HandleRequest(request);
                }
            }
            catch(Exception ex)
            {
                Program.Logger.Error("Handle Message Error", ex, nameof(OnMessage));
            }
        }

        void HandleRequest(RequestMessage message)
        {
            switch(message.Cmd)
            {
                case "setSubscription":
                    HandleSetSubscription(message);
                    return;
                case "exit":
                    {
                        ResponseMessage response = new ResponseMessage() { TraceID = message.TraceID};
                        Send(JsonConvert.SerializeObject(response));
                        // The reply is sent before the process exits with code 0; commands other
                        // than these two get no reply.
                        Environment.Exit(0);
                        return;
                    }
            }
        }

        private void HandleSetSubscription(RequestMessage message)
        {
            // Expects params such as {"subscription":["down","up"]}. The new list replaces the old
            // one, and an empty array stops all notifications. A missing key is answered with code
            // -1 and keeps the previous list.
            List<string>? events = message.Params?["subscription"]?.Values<string>().ToList();
            if(events is not null)
            {
                _subscribedEvents = events;
                ResponseMessage response = new ResponseMessage() { TraceID = message.TraceID};
                Send(JsonConvert.SerializeObject(response));
            }
            else
            {
                ResponseMessage response = new ResponseMessage() { TraceID = message.TraceID };
                response.Result.Code = -1;
                Send(JsonConvert.SerializeObject(response));
            }
        }

        private void BoardWindowManager_InputNotify(object? sender, InputNotifyDataEventArgs e)
        {
            if (_subscribedEvents.Contains(e.Data!.Event!))
            {
                // ContinueWith runs whether the previous send succeeded or threw, so one failed
                // send does not stop later ones. The data is serialised with its JSON attributes,
                // e.g.
                // {"event":"move","id":"3","action":"write","coordinatePoint":[0.25,0.5],"scope":"left"}.
                _notifyTask = _notifyTask.ContinueWith(_ =>
                {
                    EventNotifyMessage eventNotify = new EventNotifyMessage() { Data = JObject.FromObject(e.Data)! };
                    Send(JsonConvert.SerializeObject(eventNotify));
                }, TaskScheduler.Default);
            }
        }
    }
}
