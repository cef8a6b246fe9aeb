using System;
using System.Linq;
using System.Xml.Linq;
using Dk.Zentevia.Tax.Common.Io;

namespace Dk.Zentevia.Tax.SAPro.Command
{
    /// <summary>
    /// Swaps the person in the Meta element of the data file (-data). MetaArgs lets a non-blank
    /// Meta attribute override the command line, so a restart with the same command line opens
    /// the other person, whose cpr and r75file (other_cpr, other_r75file) become the current ones.
    /// </summary>
    internal class RewriteResultatXmlForOtherPersonCommand : IRewriteResultatXmlForOtherPersonCommand
    {
        private readonly ICommandlineArgs _args;
        private readonly IFileSystem _fileSystem;

        public RewriteResultatXmlForOtherPersonCommand(ICommandlineArgs args, IFileSystem fileSystem)
        {
            _args = args ?? throw new ArgumentNullException(nameof(args));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
        }

        public void Execute()
        {
            var dataFilePath = _args[Const.ParamData];
            var document = _fileSystem.LoadXDocFromFile(dataFilePath);
            var meta = document.Descendants(Const.XmlTagMeta).Single();
            // MetaArgs reads any person other than "1" as person 2.
            SetAttribute(meta, Const.ParamPerson, _args[Const.ParamPerson] == "1" ? "2" : "1");
            SetAttribute(meta, Const.ParamCpr, _args[Const.ParamOtherPersonCpr]);
            SetAttribute(meta, Const.ParamOtherPersonCpr, _args[Const.ParamCpr]);
            SetAttribute(meta, Const.ParamR75FilePath, _args[Const.ParamOtherPersonR75FilePath]);
            SetAttribute(meta, Const.ParamOtherPersonR75FilePath, _args[Const.ParamR75FilePath]);
            document.Save(dataFilePath);
        }

        /// <summary>
        /// MetaArgs lower-cases attribute names, so an attribute of the same name in other casing is
        /// the one to change.
        /// </summary>
        private static void SetAttribute(XElement element, string name, string value)
        {
            var attribute = element.Attributes().FirstOrDefault(x => x.Name.LocalName.ToLower() == name);
            if (attribute == null) element.SetAttributeValue(name, value);
            else attribute.Value = value;
        }
    }
}
