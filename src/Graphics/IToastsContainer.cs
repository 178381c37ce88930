/*
 * Toast host contract: typed messages, confirmation on a drawable, and network status notices.
 */
using osu.Framework.Graphics;

namespace MahoLator.Game.Graphics;

public interface IToastsContainer
{
    void Push(ToastType type, string message);
    void Confirm(Drawable on);
    void NotifyNoNetwork();
    void NotifyNetworkOk();
}
