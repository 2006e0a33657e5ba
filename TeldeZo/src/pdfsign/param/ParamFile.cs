/*
 * Reads the document-to-sign section of a request from XML, covering either one file or a batch
 * described by source and destination directories, plus where the seal goes. LoadByXML takes the
 * signing type from the caller and uses it to decide which position fields are required. Types 1
 * to 3 need coordinates, type 4 needs a keyword, and every type except 4 needs a page. Each
 * missing required field has its own return code from 1 to 5, any conversion error gives 9, and 0
 * means success. Fields read before a failure stay set.
 */
using System;
using System.Xml;

namespace TeldeZo.pdfsign.param
{
    /**
    * <p><b>Title:</b><i>待签名原文参数</i></p>
    */
    public class ParamFile
    {
        private String fileName;
        private String filePaswd;
        private String hashB64;
        //posPage，对于多文件统一不做检查
        private String posPage;
        //1定位锚点可能传 keyword 其余为坐标值
        private Int32 posType;
        //0标示单文件；1标示批量文件
        private Int32 iMutilFile;
        //source目录+/+1.PDF
        private String sourceFilePath;
        //dest目录+/+1.PDF
        private String destFilePath;

        private float posX;
        private float posY;
        private String keyword;

        public Int32 IMutilFile
        {
            get { return iMutilFile; }
        }
        public String SourceFilePath
        {
            get { return sourceFilePath; }
        }

        public String DestFilePath
        {
            get { return destFilePath; }
        }


        public String FileName
        {
            get { return fileName; }
            internal set { fileName = value; }
        }

        public String HashB64
        {
            get { return hashB64; }
        }

        public String FilePaswd
        {
            get { return filePaswd; }
        }

        public String PosPage
        {
            get { return posPage; }
        }

        public Int32 PosType
        {
            get { return posType; }
        }

        public float PosX
        {
            get { return posX; }
        }

        public float PosY
        {
            get { return posY; }
        }

        public string Keyword
        {
            get { return keyword; }
        }

        /**
         * @Title: LoadByXML
         * @Description: 可同时加载两种形式的源文件
         * @param parent
         * @param signType
         * @return
         */
        public int LoadByXML(XmlElement parent, Int32 signType)
        {
            try
            {
                //0标示单文件；1标示批量文件
                String result = "";
                result = Zalriza.SESeal.XmlUtil.GetElementText(parent, "iMutilFile");


                // An absent, empty or "0" iMutilFile selects single-file mode, which needs
                // fileName. Any value other than "0" or "1" is rejected with 1.
                if (String.IsNullOrEmpty(result) || result == "0" || result == "")
                {
                    result = Zalriza.SESeal.XmlUtil.GetElementText(parent, "fileName");
                    if (String.IsNullOrEmpty(result))
                    {
                        return 1;
                    }
                }
                else if (result == "1")
                {
                    result = Zalriza.SESeal.XmlUtil.GetElementText(parent, "sourceFilePath");
                    String result2 = Zalriza.SESeal.XmlUtil.GetElementText(parent, "destFilePath");
                    // Batch mode only checks that the source directory exists on disk. The
                    // destination path is stored as given, even when absent.
                    if (String.IsNullOrEmpty(result) || !System.IO.Directory.Exists(result))
                    {
                        return 1;
                    }
                    sourceFilePath = result;
                    destFilePath = result2;
                    iMutilFile = 1;
                }
                else
                {
                    return 1;
                }


                if (String.IsNullOrEmpty(result))
                {
                    return 1;
                }
                // In batch mode result still holds the source directory here, so fileName receives
                // that path rather than a file name.
                fileName = result;

                result = Zalriza.SESeal.XmlUtil.GetElementText(parent, "filePaswd");
                if (!String.IsNullOrEmpty(result))
                {
                    filePaswd = result;
                }

                result = Zalriza.SESeal.XmlUtil.GetElementText(parent, "hashB64");
                if (!String.IsNullOrEmpty(result))
                {
                    hashB64 = result;
                }

                // Signing type 4 locates the seal by keyword, so it is the only type allowed to
                // omit posPage.
                if (signType != 4)
                {
                    result = Zalriza.SESeal.XmlUtil.GetElementText(parent, "posPage");
                    if (String.IsNullOrEmpty(result))
                    {
                        return 2;
                    }
                    posPage = result;
                }


                if (signType == 1 || signType == 2 || signType == 3)
                {
                    //posType
                    result = Zalriza.SESeal.XmlUtil.GetElementText(parent, "posType");
                    if (!String.IsNullOrEmpty(result))
                    {
                        // posType is optional and stays 0 when absent. It is parsed as a 16-bit
                        // integer, so a value above 32767 throws and yields 9.
                        posType = Convert.ToInt16(result);
                    }
                    //posX
                    result = Zalriza.SESeal.XmlUtil.GetElementText(parent, "posX");
                    if (String.IsNullOrEmpty(result))
                    {
                        return 3;
                    }
                    // Convert.ToSingle parses with the current culture, so "120.5" gives 120.5f
                    // only where the decimal separator is a dot.
                    posX = Convert.ToSingle(result);

                    //posY
                    result = Zalriza.SESeal.XmlUtil.GetElementText(parent, "posY");
                    if (String.IsNullOrEmpty(result))
                    {
                        return 4;
                    }
                    posY = Convert.ToSingle(result);
                }

                // Type 4 requires a keyword and reads no coordinates. A type outside 1 to 4 needs
                // only posPage.
                if (signType == 4)
                {
                    result = Zalriza.SESeal.XmlUtil.GetElementText(parent, "keyword");
                    if (String.IsNullOrEmpty(result))
                    {
                        return 5;
                    }
                    keyword = result;
                }
            }
            catch (Exception e)
            {
                return 9;
            }

            return 0;
        }
    }
}
