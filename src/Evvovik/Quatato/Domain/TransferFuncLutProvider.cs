using System;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// Map between real numbers in a specific range interval and a set of values. Universal transfer function which can be created from a transfer function model of any kind. 
    /// When a transfer function model changes, it regenerates the Lut.
    /// </summary>
    /// <typeparam name="TLut">
    /// type of LUT array
    /// </typeparam>
    public class TransferFuncLutProvider<TLut> : ITransferFuncLutProvider<TLut>
    {
        private TransferFuncLutProvider()
        {
        }

        public static TransferFuncLutProvider<TLut> Create<TTransferFuncResult>(
            ITransferFuncModel<TTransferFuncResult> transferFunc, TransferFuncLutSampler sampler,
            Func<TTransferFuncResult, TLut> converter)
        {
            var intObj = new TransferFuncLutProvider<TLut>();
            // The handler stays subscribed for the life of the model, which keeps this provider
            // alive as long as the model is.
            EventHandler eh = (sender, e) =>
                                  {
                                      intObj.Lut = TransferFunctionMappers
                                          .CreateLut<TTransferFuncResult, TLut>(transferFunc, sampler, converter);
                                      if (intObj.LutUpdatedEvent != null)
                                      {
                                          intObj.LutUpdatedEvent(intObj, EventArgs.Empty);
                                      }
                                  };
            transferFunc.TransferFunctionModelUpdated += eh;
            // Builds the LUT once right away, so Lut is never null after Create returns.
            eh(intObj, EventArgs.Empty);
            return intObj;
        }

        public TLut[] Lut { get; private set;}

        public event EventHandler LutUpdatedEvent;   
    }

}
