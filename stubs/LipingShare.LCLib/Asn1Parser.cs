// Stand-in for the outside LipingShare.LCLib ASN.1 library, written from this project's callers
// (Zalriza.SESeal's frmSESealSignature tree view): loads a DER/BER file, or the first block of a PEM file, into
// an Asn1Node tree, and shows the nodes in a WinForms TreeView.
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Org.BouncyCastle.Utilities.IO.Pem;

namespace LipingShare.LCLib.Asn1Processor
{
    public class Asn1Parser
    {
        public Asn1Node RootNode { get; private set; }

        public void LoadData(string fileName)
        {
            RootNode = Asn1Node.Parse(File.ReadAllBytes(fileName));
        }

        public void LoadPemData(string fileName)
        {
            using (StreamReader reader = new StreamReader(fileName, Encoding.ASCII))
            {
                PemObject pem = new PemReader(reader).ReadPemObject();
                if (pem == null)
                {
                    throw new IOException("No PEM block in " + fileName + ".");
                }
                RootNode = Asn1Node.Parse(pem.Content);
            }
        }
    }

    public static class Asn1Util
    {
        /// <summary>True when the file's text starts with a PEM "-----BEGIN" line.</summary>
        public static bool IsPemFormatedFile(string fileName)
        {
            byte[] head = new byte[64];
            int count;
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                count = fs.Read(head, 0, head.Length);
            }
            return Encoding.ASCII.GetString(head, 0, count).TrimStart().StartsWith("-----BEGIN ", StringComparison.Ordinal);
        }
    }

    /// <summary>A TreeView node that shows an Asn1Node.</summary>
    public class Asn1TreeNode : TreeNode
    {
        public Asn1TreeNode(Asn1Node node, uint mask)
        {
            ANode = node;
            Text = node.GetLabel(mask);
        }

        public Asn1Node ANode { get; }

        /// <summary>The node under treeNode (itself included) that shows the given Asn1Node; null if none does.</summary>
        public static TreeNode SearchTreeNode(TreeNode treeNode, Asn1Node node)
        {
            if (treeNode == null || node == null)
            {
                return null;
            }
            Asn1TreeNode asnNode = treeNode as Asn1TreeNode;
            if (asnNode != null && asnNode.ANode == node)
            {
                return treeNode;
            }
            foreach (TreeNode child in treeNode.Nodes)
            {
                TreeNode found = SearchTreeNode(child, node);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
