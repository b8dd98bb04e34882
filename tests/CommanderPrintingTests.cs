using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using CommanderControlLib.Forms;
using CommanderControlLib.Printing;
using dorlafen.Interfaces.Email;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.NodesLogic;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The mail printer behind the print options form, printing one message to preview pages.
    /// The native engine's stand-in cannot parse mail stores, so the message node carries the
    /// values its streams would give, and its plain body reads from memory.
    /// </summary>
    public class CommanderPrintingTests
    {
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// A body node whose text is held in memory (IBody re-implemented over the node's own).
        /// </summary>
        private class MemoryBody : NEMX_BodyNode, IBody
        {
            public string Text;

            private MemoryBody() : base(null, null)
            {
            }

            SessionsWrapper.IStream IBody.GetFileStream()
            {
                return new MemoryIStream(Encoding.ASCII.GetBytes(Text));
            }
        }

        private class MemoryIStream : SessionsWrapper.IStream
        {
            private MemoryStream stream;

            public MemoryIStream(byte[] data)
            {
                stream = new MemoryStream(data);
            }

            public Stream CsStream
            {
                get { return stream; }
            }

            public object Clone()
            {
                return new MemoryIStream(stream.ToArray());
            }

            public void Dispose()
            {
                stream.Dispose();
            }
        }

        private static void Set(object target, Type type, string field, object value)
        {
            type.GetField(field, Fields).SetValue(target, value);
        }

        private static object Get(object target, string field)
        {
            return target.GetType().GetField(field, Fields).GetValue(target);
        }

        /// <summary>
        /// A message node as read from a store: subject, sender, recipient and a plain text body,
        /// its children already read.
        /// </summary>
        private static NEMX_MessageNode Message(string subject, string from, string to, string body)
        {
            NEMX_MessageNode message = (NEMX_MessageNode)FormatterServices.GetUninitializedObject(typeof(NEMX_MessageNode));
            Set(message, typeof(BaseContainerNode), "synchNodesReaded", new object());
            Set(message, typeof(NEMX_MessageNode), "subject", subject);
            Set(message, typeof(NEMX_MessageNode), "from", from);
            Set(message, typeof(NEMX_MessageNode), "to", to);

            MemoryBody plain = (MemoryBody)FormatterServices.GetUninitializedObject(typeof(MemoryBody));
            plain.Text = body;
            NEMX_BodiesNode bodies = (NEMX_BodiesNode)FormatterServices.GetUninitializedObject(typeof(NEMX_BodiesNode));
            Set(bodies, typeof(NEMX_BodiesNode), "plainNode", plain);

            Type readerType = typeof(NEMX_MessageNode).GetNestedType("NEMX_MessageNodeReader", BindingFlags.NonPublic);
            object reader = FormatterServices.GetUninitializedObject(readerType);
            Set(reader, readerType, "bodies", bodies);
            Type baseReader = readerType.BaseType;
            while (baseReader.GetField("isReading", Fields) == null)
            {
                baseReader = baseReader.BaseType;
            }
            // the children were read: Read() only waits for that read to end
            Set(reader, baseReader, "syncRead", new object());
            Set(reader, baseReader, "isReading", true);
            Set(reader, baseReader, "readEnded", new ManualResetEvent(true));
            Set(message, typeof(BaseContainerNode), "reader", reader);
            return message;
        }

        [Fact]
        public void ThePrinterLaysOutAMessagesHeadersAndBody()
        {
            TestModel.Start();
            StringBuilder body = new StringBuilder();
            for (int i = 1; i <= 200; i++)
            {
                body.AppendLine("Line " + i + " of the quarterly figures");
            }
            INodeCollection messages = new INodeCollection();
            messages.Add(Message("Quarterly figures", "alice@example.com", "bob@example.com", body.ToString()));

            Type printerType = typeof(PrintOptionsForm).Assembly.GetType("CommanderControlLib.Printing.MailMessagePrinter");
            using (IDisposable printer = (IDisposable)Activator.CreateInstance(printerType, messages, new PrintSettings()))
            {
                // Mono's PrintDocument will not start with no printer installed, so the pages are
                // run as it runs them: A4 at 100 dpi, one-inch margins, each drawn onto a bitmap
                MethodInfo onNextPage = printerType.GetMethod("OnNextPage");
                Rectangle pageBounds = new Rectangle(0, 0, 827, 1169);
                Rectangle marginBounds = new Rectangle(100, 100, 627, 969);
                List<Bitmap> pages = new List<Bitmap>();
                bool done = false;
                while (!done && pages.Count < 100)
                {
                    Bitmap sheet = new Bitmap(pageBounds.Width, pageBounds.Height);
                    pages.Add(sheet);
                    using (Graphics graphics = Graphics.FromImage(sheet))
                    {
                        graphics.Clear(Color.White);
                        PrintPageEventArgs e = new PrintPageEventArgs(graphics, marginBounds, pageBounds, null);
                        done = (bool)onNextPage.Invoke(printer, new object[] { e });
                    }
                }

                // 200 lines of 12 pt text do not fit on one page
                Assert.True(done);
                Assert.True(pages.Count > 1, pages.Count + " page(s)");

                // header fields, then the plain text body under its caption
                IList parts = (IList)Get(printer, "messagePrintParts");
                Assert.Equal(3, parts.Count);
                Assert.Equal("Subject: Quarterly figures\nFrom: alice@example.com" + Environment.NewLine
                    + "To: bob@example.com" + Environment.NewLine + Environment.NewLine, Get(parts[0], "text"));
                Assert.Equal("\nPlain text body:\n", Get(parts[1], "text"));
                Assert.Equal(body.ToString(), Get(parts[2], "text"));

                // the top quarter of the first page carries printed text
                Bitmap page = pages[0];
                bool inked = false;
                for (int y = 0; y < page.Height / 4 && !inked; y++)
                {
                    for (int x = 0; x < page.Width && !inked; x++)
                    {
                        inked = page.GetPixel(x, y).GetBrightness() < 0.5f;
                    }
                }
                Assert.True(inked);
            }
        }
    }
}
