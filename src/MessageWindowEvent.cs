/*
 * Shows a message window from an Info that holds an optional header and a body text. A null header
 * disables the header label; otherwise the label is enabled and filled. OnYes raises the window's
 * OnYes event when one is registered.
 */
using UnityEngine;

public class MessageWindowEvent : WindowEvent {

    public UILabel header;
    public UILabel text;

    /// <summary>
    /// Any argument that is not an Info leaves both labels unchanged.
    /// </summary>
    public override void OnInit(object message) {
        Info info = message as Info;

        if(info != null) {
            // The header label itself may be unassigned, so each use of it is null-checked.
            if(info.header == null) {
                if(header != null) {
                    header.enabled = false;
                }
            } else {
                if(header != null) {
                    header.enabled = true;
                }
                if(header != null) {
                    header.text = info.header.ToString();
                }
            }

            text.text = info.text.ToString();
        }
    }

    public void OnYes() {
        Window.ManualEvent wEvent = GetWindow().GetEvent("OnYes");
        if(wEvent != null) wEvent.Raise();
    }

    public class Info {
        public string header;
        public string text;

        public Info(string header, string text) {
            this.header = header;
            this.text = text;
        }

        public Info(string text) {
            this.header = null;
            this.text = text;
        }
    }
}
