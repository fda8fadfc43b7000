/*
 * Fills one ItemJSONParser through its setters and returns that same instance from GetParser, so
 * setters called afterwards still change a parser already handed out. GetBuilder applies the
 * IsBIM360 flag, the required item JSON and the optional tip version JSON, in that order.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Dalrafen.SkyScraperApiProxy
{
    //builder builds the parser
    public class ItemJSONParserBuilder : IItemJSONParserBuilder
    {
        private readonly ItemJSONParser _parser = new ItemJSONParser();

        //helper function to get initial builder object
        public static IItemJSONParserBuilder GetBuilder(JObject itemJSON, JObject tipVersionJSON, bool isBIM360 = false)
        {
            var builder = new ItemJSONParserBuilder();
            builder.SetIsBIM360(isBIM360);      //put everything together since so far we only have these two jobjects we always pass in together
            builder.SetItemJSON(itemJSON);
            builder.SetTipVersionJSON(tipVersionJSON);
            return builder;
        }

        public ItemJSONParser GetParser()
        {
            return _parser;
        }

        public void SetIsBIM360(bool isBIM360)
        {
            _parser.IsBIM360 = isBIM360;
        }
        public void SetItemJSON(JObject itemJson)
        {
            // A null item JSON throws, whereas a null tip version is silently ignored.
            if (itemJson == null)
                throw new ArgumentException("Invalid item json input");
            _parser.SetItemJSON(itemJson);
        }
        
        public void SetTipVersionJSON(JObject tipVersionJSON)
        {
            if (tipVersionJSON == null)
                return;
            _parser.SetTipVersionJSON(tipVersionJSON);
        }

        //should always call setItemJson separately from this function
        IItemJSONParserBuilder IItemJSONParserBuilder.SetFolderId(string id)
        {
            // The folder id and model-name setters are explicit interface members, reachable only
            // through IItemJSONParserBuilder. Both return the builder for chaining.
            if (string.IsNullOrEmpty(id))
                throw new ArgumentException("Invalid folderId input");
            _parser.FolderId = id;
            return this;
        }

        IItemJSONParserBuilder IItemJSONParserBuilder.SetUseDetailsForModelName(bool useDetailsForModelName)
        {
            _parser.UseDetailsForModelName = useDetailsForModelName;
            return this;
        }
    }
}
