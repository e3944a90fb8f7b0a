/*
 * An empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;

namespace WOK.Controllers
{
    public class PushNotificationController : MonoBehaviour
    {
    }
}
