/*
 * ItemDisplayer specialized for LocalizedHonorific items and their event type.
 */
namespace Pulp
{
	public class LocalizedHonorificDisplayer : ItemDisplayer<LocalizedHonorific, LocalizedHonorificEvent>
	{
	}
}
