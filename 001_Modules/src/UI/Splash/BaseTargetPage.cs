/*
 * Holds the target a page works on and an optional deleted target to restore. IsFlow is true when
 * SetSize exceeds 1.
 */
namespace JaldaLin
{
	public class BaseTargetPage : SelmerelPage
	{
		protected readonly ITarget _target;

		public ITarget DeletedTarget { get; set; }

		protected BaseTargetPage(ITarget target)
		{
			_target = target;
		}

		protected bool IsFlow => _target.SetSize > 1;
	}
}
