/// <summary>
/// Defines five workplace kinds numbered zero to four, from Extractor at zero to Monolith at four.
/// </summary>
public enum WorkplaceType {
	Extractor,
	MaterialProducer,
	Residence,
	GoodsProducer,
	Monolith
}
