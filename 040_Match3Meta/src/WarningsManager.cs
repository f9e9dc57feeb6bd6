/*
 * Shows a deduplicated, priority-sorted list of text messages in a panel's scroll area. Each Add
 * method clones the panel's detached message template and passes it to AddItem, which keeps one
 * entry per text and sets a dirty flag. UpdateTask, registered on the panel's task list, rebuilds
 * the list view at most once per frame when that flag is set, so several adds in one frame cost a
 * single rebuild. Remove and Clear change the list view directly instead of waiting for the task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;

namespace Match3.Meta
{
    public class WarningsManager
    {
        public enum RemoveOption
        {
            Equals,
            Contains,
            EqualsIgnoreCase,
            ContainsIgnoreCase
        }

        private static class RemovePredicates
        {
            public delegate bool RemoveDelegate(string source, string target);

            /// <summary>
            /// Values outside the four declared options, for example a cast integer, reach the
            /// throw.
            /// </summary>
            public static RemoveDelegate Get(RemoveOption option)
            {
                switch (option)
                {
                    case RemoveOption.Equals:
                        return Equals;
                    case RemoveOption.Contains:
                        return Contains;
                    case RemoveOption.EqualsIgnoreCase:
                        return EqualsIgnoreCase;
                    case RemoveOption.ContainsIgnoreCase:
                        return ContainsIgnoreCase;
                }
                throw new NotImplementedException($"No predicate for the {option} option");
            }

            private static bool Equals(string source, string target)
            {
                return source.Equals(target, StringComparison.InvariantCulture);
            }

            private static bool EqualsIgnoreCase(string source, string target)
            {
                return source.Equals(target, StringComparison.InvariantCultureIgnoreCase);
            }

            /// <summary>
            /// Culture-aware substring search; a match at any index counts.
            /// </summary>
            private static bool Contains(string source, string target)
            {
                return source.IndexOf(target, StringComparison.InvariantCulture) != -1;
            }

            private static bool ContainsIgnoreCase(string source, string target)
            {
                return source.IndexOf(target, StringComparison.InvariantCultureIgnoreCase) != -1;
            }
        }

        /// <summary>
        /// Model in insertion or replacement order; display order is computed only in UpdateTask.
        /// </summary>
        private List<Message> messages;
        private ListView listView;
        private bool needUpdate = false;
        private Widget messageTemplate;

        public WarningsManager(Widget warningsPanel)
        {
            messages = new List<Message>();
            listView = new ListView(warningsPanel.Find<Frame>("ScrollArea"));
            // The template is unlinked so it never shows as an entry itself and only its clones
            // appear.
            messageTemplate = warningsPanel.Find<Widget>("MessageTemplate");
            messageTemplate.Unlink();
            warningsPanel.Tasks.Add(UpdateTask);
        }

        public void AddMessage(string text)
        {
            AddItem(new Message(messageTemplate, text, "None", MessagePriority.Lowest));
        }

        public void AddInfo(string text)
        {
            AddItem(new Message(messageTemplate, text, "Info", MessagePriority.VeryLow));
        }

        public void AddWarning(string text)
        {
            AddItem(new Message(messageTemplate, text, "Warning", MessagePriority.Medium));
        }

        public void AddError(string text)
        {
            AddItem(new Message(messageTemplate, text, "Error", MessagePriority.Highest));
        }

        /// <summary>
        /// Deletes every message whose text matches under the chosen option, not just the first.
        /// </summary>
        public void Remove(RemoveOption option, string text)
        {
            var predicate = RemovePredicates.Get(option);
            int i = 0;
            while (i < messages.Count)
            {
                var message = messages[i];
                if (predicate(message.Text, text))
                {
                    // Removes the widget now, because clearing the dirty flag would otherwise
                    // leave it visible until a later rebuild.
                    listView.Remove(message.Root);
                    messages.RemoveAt(i);
                }
                else
                {
                    // The index moves on only when nothing was removed, since RemoveAt shifts the
                    // next message into slot i.
                    i++;
                }
            }
        }

        public void Clear()
        {
            messages.Clear();
            listView.Clear();
        }

        /// <summary>
        /// Messages are matched by text alone. A known text is replaced only by a higher priority:
        /// a warning followed by an error with the same text becomes the error, while a later info
        /// with that text is dropped.
        /// </summary>
        private void AddItem(Message item)
        {
            var index = messages.IndexOf(item);
            if (index == -1)
            {
                messages.Add(item);
                needUpdate = true;
            }
            else if (messages[index].CompareTo(item) < 0)
            {
                // The old widget stays in the list view until the rebuild clears it.
                messages[index] = item;
                needUpdate = true;
            }
        }

        private IEnumerator<object> UpdateTask()
        {
            while (true)
            {
                if (needUpdate)
                {
                    needUpdate = false;
                    listView.Clear();
                    // Sorted highest priority first; LINQ ordering is stable, so equal priorities
                    // keep their list order.
                    listView.AddRange(from message in messages orderby message descending select message.Root);
                }

                yield return null;
            }
        }

        /// <summary>
        /// Declaration order sets the comparison, so Lowest sorts last and Highest first.
        /// </summary>
        enum MessagePriority
        {
            Lowest,
            VeryLow,
            Low,
            Medium,
            High,
            VeryHigh,
            Highest
        }

        class Message : IEquatable<Message>, IComparable<Message>
        {
            private readonly MessagePriority priority;

            public Widget Root { get; }

            protected SimpleText TextWidget { get; set; }

            public string Text
            {
                get { return TextWidget.Text; }
                set { TextWidget.Text = value; }
            }

            public Message(Widget template, string text, string icon, MessagePriority messagePriority)
            {
                priority = messagePriority;
                Root = template.Clone<Widget>();
                // The icon name selects which animation of the cloned widget runs.
                Root.RunAnimation(icon);
                TextWidget = Root.Find<SimpleText>("Text");
                Text = text;
            }

            public int CompareTo(Message other)
            {
                return priority.CompareTo(other.priority);
            }

            /// <summary>
            /// Equality uses the text only, while CompareTo uses the priority only, so equal
            /// messages can rank differently.
            /// </summary>
            public bool Equals(Message other)
            {
                return other != null && other.Text.Equals(Text);
            }

            public override bool Equals(object other)
            {
                return Equals(other as Message);
            }

            public override int GetHashCode()
            {
                return Text.GetHashCode();
            }
        }
    }
}
