// Stand-in for the phone's Microsoft.Phone.Tasks.EmailComposeTask. The phone opens its mail
// composer; here Show hands the message to a plain composer that writes it to standard output.
using System;

namespace Microsoft.Phone.Tasks
{
    public sealed class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Show()
        {
            Console.WriteLine("To: " + To);
            Console.WriteLine("Subject: " + Subject);
            Console.WriteLine();
            Console.WriteLine(Body);
        }
    }
}
