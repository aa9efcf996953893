/*
 * Extends the WinForms tree view so that subscribers can draw extra decoration over each node
 * after it has been painted. WndProc lets the base control process every message first, then picks
 * out the reflected custom-draw notification. HandleNotify reads the notification from the
 * message's LParam, and handleCustomDraw steps through the draw stages: it asks for item-level
 * notifications, then post-paint notifications, and at that last stage raises DecorateNode with
 * the node and a Graphics on the item's device context.
 */
using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Runtime.InteropServices;

namespace MyMenu
{
	public class TreeViewWithDecorators : TreeView
	{
        
         
        #region P/Invoke Stuff

        public struct NMHDR
        {
            public IntPtr hwndFrom;
            public IntPtr idFrom;
            public int code;
        }

        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        public struct NMCUSTOMDRAW
        {
            public NMHDR hdr;
            public int dwDrawStage;
            public IntPtr hdc;
            public RECT rc;
            public IntPtr dwItemSpec;        // this is ItemOrPart
            public int uItemState;
            public IntPtr lItemLParam;
        }

        /// <summary>
        /// Begins with NMCUSTOMDRAW, which itself begins with NMHDR, so the same LParam can be read
        /// first as a header and then as this full structure.
        /// </summary>
        public struct NMTVCUSTOMDRAW
        {
            public NMCUSTOMDRAW nmcd;
            public int clrText;
            public int clrTextBk;
            public int iLevel;
        }
        #endregion


        public delegate void DrawNodeHandler(TreeNode node, Graphics g);
        public event DrawNodeHandler DecorateNode;

        private const int WM_USER = 0x400;
        private const int WM_NOTIFY = 0x4E;
        /// <summary>
        /// 0x400 + 0x1C00 = 0x2000, so a reflected WM_NOTIFY arrives as message 0x204E.
        /// </summary>
        private const int WM_REFLECT = WM_USER + 0x1C00;

        private const int NM_FIRST = 0;
        private const int NM_CUSTOMDRAW = NM_FIRST - 12;

        private const int CDDS_PREPAINT   = 0x1;
        private const int CDDS_POSTPAINT  = 0x2;
        private const int CDDS_PREERASE   = 0x3;
        private const int CDDS_POSTERASE  = 0x4;
        private const int CDDS_ITEM       = 0x10000;
        private const int CDDS_ITEMPREPAINT = (CDDS_ITEM | CDDS_PREPAINT);
        private const int CDDS_ITEMPOSTPAINT = (CDDS_ITEM | CDDS_POSTPAINT);
        private const int CDDS_ITEMPREERASE  = (CDDS_ITEM | CDDS_PREERASE);
        private const int CDDS_ITEMPOSTERASE = (CDDS_ITEM | CDDS_POSTERASE);
        private const int CDDS_SUBITEM = 0x20000;

        private const int CDRF_DODEFAULT  = 0x0;
        private const int CDRF_NEWFONT    = 0x2;
        private const int CDRF_SKIPDEFAULT= 0x4;
        private const int CDRF_NOTIFYPOSTPAINT = 0x10;
        private const int CDRF_NOTIFYITEMDRAW = 0x20;
        private const int CDRF_NOTIFYSUBITEMDRAW = 0x20;    // flags are the same, we can distinguish by context
        private const int CDRF_NOTIFYPOSTERASE = 0x40;

        protected override void WndProc(ref Message m)
        {
            base.WndProc (ref m);
            // Base processing runs first, and only reflected notifications whose WParam equals
            // this control's handle are examined.
            if (m.Msg == WM_REFLECT + WM_NOTIFY && m.WParam == Handle)
            {
                HandleNotify(ref m);
            }
        }

        private void HandleNotify(ref Message m)
        {
            NMHDR header =
                (NMHDR) Marshal.PtrToStructure(m.LParam, typeof(NMHDR));
            
            if (header.code == NM_CUSTOMDRAW) 
            {
                NMTVCUSTOMDRAW nmtvcd = (NMTVCUSTOMDRAW)
                    Marshal.PtrToStructure(m.LParam, typeof(NMTVCUSTOMDRAW));
                int dwret = handleCustomDraw(nmtvcd);

                // CDRF_DODEFAULT is zero, so the result is written only for non-zero answers and
                // otherwise keeps whatever the base set.
                if (dwret != CDRF_DODEFAULT)
                {
                    m.Result = new IntPtr(dwret);    
                }
            }
        }

        private int handleCustomDraw(NMTVCUSTOMDRAW nmtvcd) 
        {
            switch (  nmtvcd.nmcd.dwDrawStage ) 
            {
                // Answering the whole-control prepaint with NOTIFYITEMDRAW makes the control send
                // per-item stages.
                case CDDS_PREPAINT:             
                    return CDRF_NOTIFYITEMDRAW;

                // Asking for post-paint per item makes ITEMPOSTPAINT arrive after the default item
                // drawing, so decorations are painted on top.
                case CDDS_ITEMPREPAINT:         
                    return CDRF_NOTIFYPOSTPAINT;

                case CDDS_ITEMPOSTPAINT:
                    // if application will handle
                    if (DecorateNode != null) 
                    {
                        IntPtr nodeHandle = nmtvcd.nmcd.dwItemSpec;
                        TreeNode node = 
                            TreeNode.FromHandle(this, nodeHandle);
                        // A handle that maps to no node is skipped, and nothing is drawn for it.
                        if (node != null) 
                        {

                            // create graphics object
                            Graphics g = Graphics.FromHdc(nmtvcd.nmcd.hdc);
                            // invoke delegates
                            DecorateNode(node, g);
                            // The Graphics lives only for this call, so handlers must not keep it.
                            g.Dispose();
                        }
                    }
                    return CDRF_DODEFAULT;

                default: 
                    return CDRF_DODEFAULT;
            }		
        }

    }
}
