// Stand-in for the LEGO Core SDK's parental gate types (LEGO.CoreSDK.VPC); the stand-in never shows a gate.
namespace LEGO.CoreSDK.VPC
{
	public interface IParentalGate
	{
	}

	public interface IParentalGateView
	{
		void Show(ParentalGateModel model);
		void Cancel();
	}

	public class ParentalGateModel
	{
	}
}
