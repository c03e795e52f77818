/*
 * Shows a waiting message, optionally with a blocking group, and can replace that message with one
 * describing the master server's connection state.
 */
using NetClient.Core;
using UnityEngine;

namespace Gui.Panels
{
    public class WaitResponsePanel : BasePanel
    {
        public UILabel TextLabel;
        public GameObject BlockGroup;

        public void Show(string text = "Loading", bool isBlock = false)
        {
            TextLabel.text = text;
            BlockGroup.SetActive(isBlock);
            MarkVisible(true, true);
        }

        public void WaitConnection()
        {
            string text = Translator.Get("connection\\initialization");
            // Disconnected, Connected and unsynchronized Authorized each get their own text. Any
            // other state, or Authorized with the armory already synchronized, keeps the
            // initialization text. Only the label changes; the panel is not shown here.
            switch (MainController.Instance.Network.MasterServer.State)
            {
                case NetworkMasterListener.StateType.Disconnected:
                    text = Translator.Get("connection\\establishing");
                    break;
                case NetworkMasterListener.StateType.Connected:
                    text = Translator.Get("connection\\authorizing");
                    break;
                case NetworkMasterListener.StateType.Authorized:
                    if (!Armory.Instance.IsSynchronized)
                    {
                        text = Translator.Get("connection\\synchronizing");
                    }
                    break;
            }

            TextLabel.text = text;
        }
    }
}
