namespace Structure.Repositories
{
    /// <summary>
    /// Reads filter geometries: geometry nodes of the filter subtype whose data is their texts,
    /// infos and the spectrum linked to the node.
    /// </summary>
    internal class FilterRepository : DataRepository
    {
        public FilterRepository(DBI.DBI dbi) : base(dbi) { }

        /// <summary>
        /// Texts are read with language 0 as Content and every other language as a translation.
        /// </summary>
        public Filter GetFilter(int nodeID, bool transaction)
        {
            StructureRepository curStructRepository = Locator.Resolve<StructureRepository>();
            SpectrumRepository spectrumRepository = Locator.Resolve<SpectrumRepository>();
            Filter filter = new Filter();
            filter.ID = nodeID;
            filter.NodeType = curStructRepository.GetNodeTypeId(nodeID, transaction);
            filter.NodeSubType = curStructRepository.GetNodeSubTypeId(nodeID, transaction);
            filter.Infos = curStructRepository.GetInformationList(nodeID, transaction);
            filter.LangDepInfos = curStructRepository.GetLanguageDependentInformationList(nodeID, 0, transaction);
            filter.SpectrumRef = spectrumRepository.GetSpectrumByNodeId(nodeID, transaction);
            return filter;
        }
    }
}
