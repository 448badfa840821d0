// Stand-in for the front end's notifications model (JetBrains.Rider.Model.Notifications): a root
// model of the IDE protocol; the backend fires a notification and the front end shows it.
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;

namespace JetBrains.Rider.Model.Notifications {
public class NotificationsModel : RdExtBase {
    public RdSignal<NotificationModel> Notification { get; }

    public NotificationsModel(Lifetime lifetime, IProtocol protocol) {
        Notification = this.Child("notification", new RdSignal<NotificationModel>(NotificationModel.Read, NotificationModel.Write));
        BindProtocolModel(protocol, "NotificationsModel", lifetime);
    }
}

public sealed record NotificationModel(string Title, string Body) {
    public static CtxReadDelegate<NotificationModel> Read = (ctx, reader) => new NotificationModel(reader.ReadString(), reader.ReadString());
    public static CtxWriteDelegate<NotificationModel> Write = (ctx, writer, value) => { writer.Write(value.Title); writer.Write(value.Body); };
}
}
