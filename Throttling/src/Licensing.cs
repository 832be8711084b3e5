/*
 * Activates a licence by sending an activation code and a device hash to a licence server and
 * turning its JSON reply into an ActivationResult. attemptActivation returns a delayed async
 * workflow, so nothing is sent until that workflow runs. When it runs, ActivateDelayed wraps
 * VerifyActivationRequest in a try/with, so any exception ends as an ActivationResult failure
 * instead of escaping. VerifyActivationRequest builds the URL, applies any proxy found in the
 * registry and starts the request; ReadResponseBody then reads the body and
 * ParseActivationResponse maps it to a result. The device hash mixes the formatted code with a
 * machine id taken from Throttling.LicensingStartup.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Net;
using System.Runtime.CompilerServices;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using static Microsoft.FSharp.Core.LanguagePrimitives;
using static Microsoft.FSharp.Core.LanguagePrimitives.HashCompare;
using static ViewModel.ViewModel;

[CompilationMapping(SourceConstructFlags.Module)]
public static partial class Licensing
{
    /// <summary>
    /// Three-case union of the server's "result" field. Each case is a shared singleton built once
    /// with tag 0, 1 or 2, so cases are told apart by Tag, not by reference.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class LicenceServerResponseType : IEquatable<LicenceServerResponseType>, System.Collections.IStructuralEquatable, IComparable<LicenceServerResponseType>, IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Case number: 0 is ValidActivationCode, 1 is InvalidActivationCode and 2 is
        /// ValidActivationCodeButTooManyDevices. Equality, ordering and hashing all use only this
        /// value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly LicenceServerResponseType _unique_ValidActivationCode = new LicenceServerResponseType(0);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly LicenceServerResponseType _unique_InvalidActivationCode = new LicenceServerResponseType(1);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly LicenceServerResponseType _unique_ValidActivationCodeButTooManyDevices = new LicenceServerResponseType(2);

        [DebuggerNonUserCode]
        internal LicenceServerResponseType(int tag)
        {
            _tag = tag;
        }

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static LicenceServerResponseType ValidActivationCode => _unique_ValidActivationCode;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsValidActivationCode => _tag == 0;

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static LicenceServerResponseType InvalidActivationCode => _unique_InvalidActivationCode;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsInvalidActivationCode => _tag == 1;

        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static LicenceServerResponseType ValidActivationCodeButTooManyDevices => _unique_ValidActivationCodeButTooManyDevices;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsValidActivationCodeButTooManyDevices => _tag == 2;

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag => _tag;

        /// <summary>
        /// Prints with the F# "%+A" structured format, so the text is the case name.
        /// </summary>
        public override string ToString() => PrintFormatToString(new PrintfFormat<FSharpFunc<LicenceServerResponseType, string>, Unit, string, string, LicenceServerResponseType>("%+A")).Invoke(this);

        [DebuggerNonUserCode]
        [SpecialName]
        internal string __DebugDisplay() => PrintFormatToString(new PrintfFormat<FSharpFunc<LicenceServerResponseType, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);

        /// <summary>
        /// Orders by tag, so ValidActivationCode sorts before InvalidActivationCode, which sorts
        /// before ValidActivationCodeButTooManyDevices. A null argument sorts first.
        /// </summary>
        public int CompareTo(LicenceServerResponseType obj) => (this == null) ? ((obj != null) ? (-1) : 0) : ((obj == null) ? 1 : (_tag.CompareTo(obj._tag)));
        public int CompareTo(object obj) => CompareTo((LicenceServerResponseType)obj);
        /// <summary>
        /// Casts obj without a type check, so an argument of another type throws
        /// InvalidCastException. The comparer is not consulted because only the tag is compared.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp) => (this == null) ? (((LicenceServerResponseType)obj != null) ? (-1) : 0) : (((LicenceServerResponseType)obj == null) ? 1 : (_tag.CompareTo(((LicenceServerResponseType)obj)._tag)));
        /// <summary>
        /// The hash is the tag itself, 0 to 2, whatever comparer is passed.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp) => (this == null) ? 0 : _tag;
        public sealed override int GetHashCode() => GetHashCode(GenericEqualityComparer);
        /// <summary>
        /// Equal only to another instance of this type with the same tag; any other object,
        /// including null, gives false.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) => (this == null) ? ((obj != null) ? false : true) : (obj is LicenceServerResponseType && (_tag == ((LicenceServerResponseType)(obj))._tag));
        public bool Equals(LicenceServerResponseType obj) => (this == null) ? ((obj != null) ? false : true) : ((obj != null) && (_tag == obj._tag));
        public sealed override bool Equals(object obj) => obj is LicenceServerResponseType && Equals((LicenceServerResponseType)(obj));
    }

    /// <summary>
    /// Record of one parsed server reply: the result case and, when the server sent them, the
    /// licence details. ParseActivationResponse builds it and reads it straight back.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class LicenceServerResponse : IEquatable<LicenceServerResponse>, System.Collections.IStructuralEquatable, IComparable<LicenceServerResponse>, IComparable, System.Collections.IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal LicenceServerResponseType resultCode;

        /// <summary>
        /// An FSharpOption where null stands for None; the parser stores null when the reply's
        /// licenceInfo is JSON null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpOption<LicenceInfo> licenceDetails;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public LicenceServerResponseType result => resultCode;

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpOption<LicenceInfo> licenceInfo => licenceDetails;

        public LicenceServerResponse(LicenceServerResponseType result, FSharpOption<LicenceInfo> licenceInfo)
        {
            resultCode = result;
            licenceDetails = licenceInfo;
        }

        public override string ToString() => PrintFormatToString(new PrintfFormat<FSharpFunc<LicenceServerResponse, string>, Unit, string, string, LicenceServerResponse>("%+A")).Invoke(this);

        /// <summary>
        /// Compares the result tags first and compares the licence details with F# generic
        /// comparison only on a tie, so the result case dominates the order.
        /// </summary>
        public int CompareTo(LicenceServerResponse obj)
        {
            if (this == null)
                return (obj != null) ? (-1) : 0;
            if (obj == null)
                return 1;
            int resultComparison = resultCode.CompareTo(obj.resultCode, LanguagePrimitives.GenericComparer);
            if (resultComparison != 0)
                return resultComparison;
            return GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, licenceDetails, obj.licenceDetails);
        }

        public int CompareTo(object obj) => CompareTo((LicenceServerResponse)obj);

        /// <summary>
        /// Same order as the typed overload, but passes the given comparer down to both fields. The
        /// cast throws for an argument of another type.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            LicenceServerResponse other = (LicenceServerResponse)obj;
            if (this == null)
                return (other != null) ? (-1) : 0;
            if (other == null)
                return 1;
            int resultComparison = resultCode.CompareTo(other.resultCode, comp);
            if (resultComparison != 0)
                return resultComparison;
            return GenericComparisonWithComparerIntrinsic(comp, licenceDetails, other.licenceDetails);
        }

        /// <summary>
        /// Folds the two field hashes into an accumulator that starts at 0. Each step adds the
        /// field hash to the accumulator shifted left by 6 plus the accumulator shifted right by 2,
        /// then adds the fixed constant. The licence details are folded first and the result
        /// second, so swapping the order changes the hash.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this == null)
                return 0;
            int hash = 0;
            hash = -1640531527 + (GenericHashWithComparerIntrinsic(comp, licenceDetails) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (resultCode.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public sealed override int GetHashCode() => GetHashCode(GenericEqualityComparer);
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) => (this == null) ? ((obj != null) ? false : true) : (obj is LicenceServerResponse && (resultCode.Equals(((LicenceServerResponse)obj).resultCode, comp) && GenericEqualityWithComparerIntrinsic(comp, licenceDetails, ((LicenceServerResponse)(obj)).licenceDetails)));
        /// <summary>
        /// Typed equality compares result by tag and the licence details with F# structural
        /// equality, so two None details compare equal.
        /// </summary>
        public bool Equals(LicenceServerResponse obj) => (this == null) ? ((obj != null) ? false : true) : ((obj != null) && (resultCode.Equals(obj.resultCode) && GenericEqualityERIntrinsic(licenceDetails, obj.licenceDetails)));
        public sealed override bool Equals(object obj) => obj is LicenceServerResponse && Equals((LicenceServerResponse)(obj));
    }

    /// <summary>
    /// Turns a LicenceType into display text by its tag: tag 0 gives "Personal", tag 1 gives
    /// "Acedemic", and every other tag falls through to "Business".
    /// </summary>
    public static string licenceTypeToStr(LicenceType _arg1)
    {
        switch (_arg1.Tag)
        {
            case 0:
                return "Personal";
            case 1:
                return "Acedemic";
            default:
                return "Business";
        }
    }

    /// <summary>
    /// Read from Throttling.LicensingStartup on each access, not cached here. It is the machine
    /// part of the device hash built by generateUnuiqueMachineId.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static string machineId
    {
        get
        {
            return Throttling.LicensingStartup.MachineId;
        }
    }

    /// <summary>
    /// Also forwarded to Throttling.LicensingStartup on each access; this is the WMI searcher whose
    /// objects ProcessorIdReader is shaped to read.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static ManagementObjectSearcher ManagementSearcher
    {
        get
        {
            return Throttling.LicensingStartup.ManagementSearcher;
        }
    }

    /// <summary>
    /// The processor id used where none can be read: the processor has no ProcessorID, or WMI is not
    /// there (Mono).
    /// </summary>
    internal static string defaultProcessorId(Unit unitVar)
    {
        return $@"0000000000000000";
    }

    /// <summary>
    /// The SHA-256 of the text's UTF-8 bytes, as 64 lowercase hex digits.
    /// </summary>
    internal static string stringToHash(string text)
    {
        // A new hash object is created for each call and disposed by the using block.
        using (System.Security.Cryptography.SHA256 sha = System.Security.Cryptography.SHA256.Create())
        {
            byte[] hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text));
            // BitConverter gives pairs such as "A3-0F-..."; removing the dashes and lowercasing
            // yields the 64-character form, so bytes 0xA3 0x0F start "a30f".
            return BitConverter.ToString(hash).Replace($@"-", $@"").ToLowerInvariant();
        }
    }

    /// <summary>
    /// The licence server's address: the environment variable LICENCE_SERVER where it is set (tests
    /// point it at the stand-in under stubs/LicenceServer), else the fixed address.
    /// </summary>
    internal static string licenceServer
    {
        get
        {
            // The variable is read on every access, so changing it while the program runs affects
            // the next request.
            return Environment.GetEnvironmentVariable($@"LICENCE_SERVER") ?? $@"https://licensing.example";
        }
    }

    /// <summary>
    /// Formats each of the six code parts as four uppercase hex digits, joins them with dashes and
    /// lowercases the result. For example, 4779, 0, 65535, 16, 255, 4096 become "12AB", "0000",
    /// "FFFF", "0010", "00FF", "1000" and then "12ab-0000-ffff-0010-00ff-1000". A ushort never
    /// exceeds FFFF, so the result is always 29 characters.
    /// </summary>
    public static string activationCodeToString(ushort activationCode_0, ushort activationCode_1, ushort activationCode_2, ushort activationCode_3, ushort activationCode_4, ushort activationCode_5)
    {
        // Builds an F# list from part 0 to part 5 and maps ActivationPartFormatter over it, so the
        // dashed groups keep that order.
        FSharpList<string> items = ListModule.Map(new ActivationPartFormatter(), FSharpList<ushort>.Cons(activationCode_0, FSharpList<ushort>.Cons(activationCode_1, FSharpList<ushort>.Cons(activationCode_2, FSharpList<ushort>.Cons(activationCode_3, FSharpList<ushort>.Cons(activationCode_4, FSharpList<ushort>.Cons(activationCode_5, FSharpList<ushort>.Empty)))))));
        string joinSep = string.Join($@"-", items);
        return joinSep.ToLowerInvariant();
    }

    /// <summary>
    /// Device id sent to the server: the SHA-256 hex of the dashed code, then machineId, then the
    /// literal "0", concatenated with no separator. The same code gives the same id for as long as
    /// machineId returns the same text, and changing any code part changes the id.
    /// </summary>
    internal static string generateUnuiqueMachineId(ushort activationCode_0, ushort activationCode_1, ushort activationCode_2, ushort activationCode_3, ushort activationCode_4, ushort activationCode_5)
    {
        return stringToHash(activationCodeToString(activationCode_0, activationCode_1, activationCode_2, activationCode_3, activationCode_4, activationCode_5) + machineId + $@"0");
    }

    /// <summary>
    /// Reads a proxy from the given registry key. Both proxyHost and proxyPort must be string
    /// values not equal to "0"; a value of another registry type fails the as-string cast and
    /// counts as missing. Returns None when either value is missing or the port does not parse as
    /// an int. For example, host "proxy" with port "8080" gives Some("proxy", 8080), while port
    /// "80a" gives None.
    /// </summary>
    internal static FSharpOption<Tuple<string, int>> ReadProxySettings(RegistryKey key, Unit unitVar)
    {
        string hostValue = key.GetValue($@"proxyHost") as string;
        FSharpOption<string> proxyHost = (hostValue == null || string.Equals(hostValue, $@"0")) ? null : FSharpOption<string>.Some(hostValue);
        string portValue = key.GetValue($@"proxyPort") as string;
        FSharpOption<string> proxyPort = (portValue == null || string.Equals(portValue, $@"0")) ? null : FSharpOption<string>.Some(portValue);
        if (proxyHost == null || proxyPort == null)
        {
            return null;
        }
        int port;
        if (int.TryParse(proxyPort.Value, out port))
        {
            return FSharpOption<Tuple<string, int>>.Some(new Tuple<string, int>(proxyHost.Value, port));
        }
        return null;
    }

    /// <summary>
    /// Predicate over WMI properties: true when the property name equals "ProcessorID" ignoring
    /// case, which it checks by lowercasing both sides.
    /// </summary>
    [Serializable]
    internal sealed class ProcessorIdPropertyMatcher : FSharpFunc<PropertyData, bool>
    {
        [DebuggerNonUserCode]
        internal ProcessorIdPropertyMatcher()
        {
        }
        public override bool Invoke(PropertyData o)
        {
            return string.Equals(o.Name.ToLowerInvariant(), $@"ProcessorID".ToLowerInvariant());
        }
    }

    /// <summary>
    /// Reads the processor id from one WMI object: the first property matched by
    /// ProcessorIdPropertyMatcher, if its value is a string. A missing property, or a value that is
    /// null or not a string, falls back to defaultProcessorId.
    /// </summary>
    [Serializable]
    internal sealed class ProcessorIdReader : FSharpFunc<ManagementObject, string>
    {
        [DebuggerNonUserCode]
        internal ProcessorIdReader()
        {
        }
        public override string Invoke(ManagementObject o)
        {
            ProcessorIdPropertyMatcher matcher = new ProcessorIdPropertyMatcher();
            FSharpOption<PropertyData> matchValue = SeqModule.TryFind(matcher, SeqModule.Cast<PropertyData>(o.Properties));
            if (matchValue == null)
            {
                return defaultProcessorId(null);
            }
            string processorId = matchValue.Value.Value as string;
            if (processorId != null)
            {
                return processorId;
            }
            return defaultProcessorId(null);
        }
    }

    /// <summary>
    /// Formats one code part as exactly four uppercase hex digits, zero-padded, so 10 becomes
    /// "000A".
    /// </summary>
    [Serializable]
    internal sealed class ActivationPartFormatter : FSharpFunc<ushort, string>
    {
        [DebuggerNonUserCode]
        internal ActivationPartFormatter()
        {
        }
        public override string Invoke(ushort @int)
        {
            return @int.ToString($@"X4");
        }
    }

    /// <summary>
    /// Forwarding wrapper that applies the wrapped one-argument function unchanged.
    /// </summary>
    [Serializable]
    internal sealed class ComposedStringFunc : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal ComposedStringFunc(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }
        public override string Invoke(string arg20)
        {
            return this.Inner.Invoke(arg20);
        }
    }

    /// <summary>
    /// Applies the wrapped curried formatter to its first argument and wraps the resulting function
    /// in ComposedStringFunc. This lets FSharpFunc.InvokeFast supply both URL arguments in one
    /// call.
    /// </summary>
    [Serializable]
    internal sealed class PartialFormatBinder : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal PartialFormatBinder(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> clo3 = this.Inner.Invoke(arg10);
            return new ComposedStringFunc(clo3);
        }
    }

    /// <summary>
    /// Async computation that completes at once with the stored failure through the continuation's
    /// OnSuccess. It is used when the reply carries no licence details.
    /// </summary>
    [Serializable]
    internal sealed class InvalidCodeAsync : FSharpFunc<AsyncActivation<ActivationResult>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ActivationResult value;

        [DebuggerNonUserCode]
        internal InvalidCodeAsync(ActivationResult value)
        {
            this.value = value;
        }
        public override AsyncReturn Invoke(AsyncActivation<ActivationResult> ctxt)
        {
            return ctxt.OnSuccess(this.value);
        }
    }

    /// <summary>
    /// Completes at once with the stored success result. It works like InvalidCodeAsync but is used
    /// after licence details were found.
    /// </summary>
    [Serializable]
    internal sealed class SuccessAsync : FSharpFunc<AsyncActivation<ActivationResult>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ActivationResult value;

        [DebuggerNonUserCode]
        internal SuccessAsync(ActivationResult value)
        {
            this.value = value;
        }
        public override AsyncReturn Invoke(AsyncActivation<ActivationResult> ctxt)
        {
            return ctxt.OnSuccess(this.value);
        }
    }

    /// <summary>
    /// Maps the server's JSON text to an ActivationResult. The "result" string must be one of three
    /// known values, and when "licenceInfo" is not JSON null its "licenceType" must be "p", "b" or
    /// "a". Any other value throws MatchFailureException, which the try/with in
    /// CatchActivationErrors turns into a NetworkError failure.
    /// </summary>
    [Serializable]
    internal sealed class ParseActivationResponse : FSharpFunc<string, FSharpAsync<ActivationResult>>
    {
        [DebuggerNonUserCode]
        internal ParseActivationResponse()
        {
        }

        public override FSharpAsync<ActivationResult> Invoke(string responseText)
        {
            // Malformed JSON makes JObject.Parse throw JsonReaderException, which
            // ToActivationFailure reports as CouldNotParseResponse.
            JObject loadedObject = JObject.Parse(responseText);
            string resultText = loadedObject[$@"result"].Value<string>();
            LicenceServerResponseType result;
            if (string.Equals(resultText, $@"validActivationCode"))
            {
                result = LicenceServerResponseType.ValidActivationCode;
            }
            else if (string.Equals(resultText, $@"validActivationCodeButTooManyDevices"))
            {
                result = LicenceServerResponseType.ValidActivationCodeButTooManyDevices;
            }
            else if (string.Equals(resultText, $@"invalidActivationCode"))
            {
                result = LicenceServerResponseType.InvalidActivationCode;
            }
            else
            {
                throw new MatchFailureException($@"C:\Users\telralor\Dropbox\Projects\Epic Pen Projects\EpicPen\Epic Pen\Epic Pen\Licensing.fs", 127, 30);
            }

            FSharpOption<LicenceInfo> licenceInfo;
            // A licenceInfo of JSON null leaves the option as None; any other token is read as an
            // object with licenceType and licenceeName.
            if (loadedObject[$@"licenceInfo"].Type == JTokenType.Null)
            {
                licenceInfo = null;
            }
            else
            {
                JObject licenceInfoObject = loadedObject[$@"licenceInfo"].Value<JObject>();
                string licenceTypeText = licenceInfoObject[$@"licenceType"].Value<string>();
                LicenceType licenceType;
                if (string.Equals(licenceTypeText, $@"p"))
                {
                    licenceType = LicenceType.Personal;
                }
                else if (string.Equals(licenceTypeText, $@"b"))
                {
                    licenceType = LicenceType.Business;
                }
                else if (string.Equals(licenceTypeText, $@"a"))
                {
                    licenceType = LicenceType.Acedemic;
                }
                else
                {
                    throw new MatchFailureException($@"C:\Users\telralor\Dropbox\Projects\Epic Pen Projects\EpicPen\Epic Pen\Epic Pen\Licensing.fs", 138, 42);
                }
                // licenceeName is taken as a string with no further checks and stored beside the
                // mapped licence type.
                licenceInfo = FSharpOption<LicenceInfo>.Some(new LicenceInfo(licenceType, licenceInfoObject[$@"licenceeName"].Value<string>()));
            }

            // The record is built and read straight back; success depends only on whether licence
            // details are present.
            LicenceServerResponse response = new LicenceServerResponse(result, licenceInfo);
            FSharpOption<LicenceInfo> matchValue = response.licenceInfo;
            ActivationResult activationResult;
            // No details means failure. Result tag 2 (ValidActivationCodeButTooManyDevices) gives
            // TooManyDevicesActivated, and every other result, ValidActivationCode included, gives
            // InvalidActivationCode.
            if (matchValue == null)
            {
                ActivationResult failure;
                if (response.result.Tag == 2)
                {
                    failure = ActivationResult.NewFailure(ActivationFailure.TooManyDevicesActivated);
                }
                else
                {
                    failure = ActivationResult.NewFailure(ActivationFailure.InvalidActivationCode);
                }
                activationResult = failure;
                return AsyncPrimitives.MakeAsync(new InvalidCodeAsync(activationResult));
            }
            // When details are present the activation succeeds with them, whatever the result code
            // was.
            LicenceInfo licenceInfo1 = matchValue.Value;
            activationResult = ActivationResult.NewSuccess(licenceInfo1);
            return AsyncPrimitives.MakeAsync(new SuccessAsync(activationResult));
        }
    }

    /// <summary>
    /// Runs the body-reading async and, when it finishes, passes the text to the binder
    /// (ParseActivationResponse). AsyncPrimitives.Bind passes exceptions on to the enclosing
    /// try/with.
    /// </summary>
    [Serializable]
    internal sealed class BindActivationResponse : FSharpFunc<AsyncActivation<ActivationResult>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<string> computation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpAsync<ActivationResult>> binder;

        [DebuggerNonUserCode]
        internal BindActivationResponse(FSharpAsync<string> computation, FSharpFunc<string, FSharpAsync<ActivationResult>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }
        public override AsyncReturn Invoke(AsyncActivation<ActivationResult> ctxt)
        {
            return AsyncPrimitives.Bind(ctxt, this.computation, this.binder);
        }
    }

    /// <summary>
    /// The same bind step one stage earlier: waits for the web response and passes it to
    /// ReadResponseBody.
    /// </summary>
    [Serializable]
    internal sealed class BindWebResponse : FSharpFunc<AsyncActivation<ActivationResult>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<WebResponse> computation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<WebResponse, FSharpAsync<ActivationResult>> binder;

        [DebuggerNonUserCode]
        internal BindWebResponse(FSharpAsync<WebResponse> computation, FSharpFunc<WebResponse, FSharpAsync<ActivationResult>> binder)
        {
            this.computation = computation;
            this.binder = binder;
        }
        public override AsyncReturn Invoke(AsyncActivation<ActivationResult> ctxt)
        {
            return AsyncPrimitives.Bind(ctxt, this.computation, this.binder);
        }
    }

    /// <summary>
    /// Reads the whole response body as text asynchronously, then binds that text to
    /// ParseActivationResponse.
    /// </summary>
    [Serializable]
    internal sealed class ReadResponseBody : FSharpFunc<WebResponse, FSharpAsync<ActivationResult>>
    {
        [DebuggerNonUserCode]
        internal ReadResponseBody()
        {
        }
        public override FSharpAsync<ActivationResult> Invoke(WebResponse response)
        {
            StreamReader r = new StreamReader(response.GetResponseStream());
            FSharpAsync<string> computation = Microsoft.FSharp.Control.FSharpAsync.AwaitTask(r.ReadToEndAsync());
            FSharpFunc<string, FSharpAsync<ActivationResult>> binder = new ParseActivationResponse();
            return AsyncPrimitives.MakeAsync(new BindActivationResponse(computation, binder));
        }
    }

    /// <summary>
    /// Request stage holding the six code parts. On Invoke it builds the URL, sets a proxy if the
    /// registry has one and starts the HTTP GET. Because it runs inside Delay, the URL, registry
    /// reads and request are made only when the workflow runs, and any exception they throw reaches
    /// the try/with.
    /// </summary>
    [Serializable]
    internal sealed class VerifyActivationRequest : FSharpFunc<Unit, FSharpAsync<ActivationResult>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ushort ActivationPart1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ushort ActivationPart2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ushort ActivationPart3;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ushort ActivationPart4;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ushort ActivationPart5;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ushort ActivationPart6;

        [DebuggerNonUserCode]
        internal VerifyActivationRequest(ushort a, ushort b, ushort d, ushort e, ushort i, ushort n)
        {
            this.ActivationPart1 = a;
            this.ActivationPart2 = b;
            this.ActivationPart3 = d;
            this.ActivationPart4 = e;
            this.ActivationPart5 = i;
            this.ActivationPart6 = n;
        }
        public override FSharpAsync<ActivationResult> Invoke(Unit unitVar)
        {
            // The server address is joined into the printf format, so the result is a curried
            // function that takes the device id and then the activation code for the two %s slots.
            FSharpFunc<string, FSharpFunc<string, string>> urlFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>(licenceServer + $@"/api/verifyActivation?deviceId=%s&activationCode=%s"));
            // Fills deviceId with generateUnuiqueMachineId and activationCode with the dashed
            // lowercase code, both from the same six parts. For example, parts 4779, 0, 65535, 16,
            // 255, 4096 send activationCode=12ab-0000-ffff-0010-00ff-1000.
            HttpWebRequest request = WebRequest.CreateHttp(FSharpFunc<string, string>.InvokeFast<string>(new PartialFormatBinder(urlFormat), generateUnuiqueMachineId(this.ActivationPart1, this.ActivationPart2, this.ActivationPart3, this.ActivationPart4, this.ActivationPart5, this.ActivationPart6), activationCodeToString(this.ActivationPart1, this.ActivationPart2, this.ActivationPart3, this.ActivationPart4, this.ActivationPart5, this.ActivationPart6)));
            // Looks in the 32-bit view of HKEY_LOCAL_MACHINE. When the subkey does not exist,
            // OpenSubKey returns null and no proxy is set.
            RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            RegistryKey sub = key.OpenSubKey($@"Software\Fabrikam\Epic Pen");
            FSharpOption<Tuple<string, int>> matchValue = sub == null ? null : ReadProxySettings(sub, null);
            if (matchValue != null)
            {
                Tuple<string, int> x = matchValue.Value;
                // Only a host and port returned by ReadProxySettings replace the request's default
                // proxy.
                request.Proxy = new WebProxy(x.Item1, x.Item2);
            }
            // AsyncGetResponse raises WebException for connection failures and error HTTP
            // statuses, and ToActivationFailure turns those into NetworkError failures.
            FSharpAsync<WebResponse> computation = Microsoft.FSharp.Control.WebExtensions.AsyncGetResponse(request);
            FSharpFunc<WebResponse, FSharpAsync<ActivationResult>> binder = new ReadResponseBody();
            return AsyncPrimitives.MakeAsync(new BindWebResponse(computation, binder));
        }
    }

    /// <summary>
    /// Completes at once with the NetworkError failure that ToActivationFailure chose for a
    /// WebException.
    /// </summary>
    [Serializable]
    internal sealed class NetworkFailureAsync : FSharpFunc<AsyncActivation<ActivationResult>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ActivationResult value;

        [DebuggerNonUserCode]
        internal NetworkFailureAsync(ActivationResult value)
        {
            this.value = value;
        }
        public override AsyncReturn Invoke(AsyncActivation<ActivationResult> ctxt)
        {
            return ctxt.OnSuccess(this.value);
        }
    }

    /// <summary>
    /// Completes at once with the CouldNotParseResponse failure chosen for a JsonReaderException.
    /// </summary>
    [Serializable]
    internal sealed class ParseFailureAsync : FSharpFunc<AsyncActivation<ActivationResult>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ActivationResult value;

        [DebuggerNonUserCode]
        internal ParseFailureAsync(ActivationResult value)
        {
            this.value = value;
        }
        public override AsyncReturn Invoke(AsyncActivation<ActivationResult> ctxt)
        {
            return ctxt.OnSuccess(this.value);
        }
    }

    /// <summary>
    /// Completes at once with the NetworkError failure chosen for any other exception type.
    /// </summary>
    [Serializable]
    internal sealed class GenericFailureAsync : FSharpFunc<AsyncActivation<ActivationResult>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ActivationResult value;

        [DebuggerNonUserCode]
        internal GenericFailureAsync(ActivationResult value)
        {
            this.value = value;
        }
        public override AsyncReturn Invoke(AsyncActivation<ActivationResult> ctxt)
        {
            return ctxt.OnSuccess(this.value);
        }
    }

    /// <summary>
    /// Maps an exception from the activation workflow to a completed failure result. WebException
    /// gives NetworkError, JsonReaderException gives CouldNotParseResponse, and any other exception
    /// also gives NetworkError, so the workflow ends with a value instead of throwing.
    /// </summary>
    internal static FSharpAsync<ActivationResult> ToActivationFailure(Exception error)
    {
        WebException ex = error as WebException;
        switch (ex != null)
        {
            case true:
                ActivationResult networkFailure = ActivationResult.NewFailure(ActivationFailure.NetworkError);
                return AsyncPrimitives.MakeAsync(new NetworkFailureAsync(networkFailure));
            default:
                JsonReaderException ex1 = error as JsonReaderException;
                switch (ex1 != null)
                {
                    case true:
                        ActivationResult parseFailure = ActivationResult.NewFailure(ActivationFailure.CouldNotParseResponse);
                        return AsyncPrimitives.MakeAsync(new ParseFailureAsync(parseFailure));
                    default:
                        ActivationResult otherFailure = ActivationResult.NewFailure(ActivationFailure.NetworkError);
                        return AsyncPrimitives.MakeAsync(new GenericFailureAsync(otherFailure));
                }
        }
    }

    /// <summary>
    /// Handler for TryWith: returns Some for every exception, so no exception is rethrown.
    /// </summary>
    [Serializable]
    internal sealed class ExceptionToFailureOption : FSharpFunc<Exception, FSharpOption<FSharpAsync<ActivationResult>>>
    {
        [DebuggerNonUserCode]
        internal ExceptionToFailureOption()
        {
        }
        public override FSharpOption<FSharpAsync<ActivationResult>> Invoke(Exception edi)
        {
            return FSharpOption<FSharpAsync<ActivationResult>>.Some(ToActivationFailure(edi));
        }
    }

    /// <summary>
    /// Runs the wrapped activation workflow under AsyncPrimitives.TryWith, with
    /// ExceptionToFailureOption as the handler.
    /// </summary>
    [Serializable]
    internal sealed class CatchActivationErrors : FSharpFunc<AsyncActivation<ActivationResult>, AsyncReturn>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpAsync<ActivationResult> computation;

        [DebuggerNonUserCode]
        internal CatchActivationErrors(FSharpAsync<ActivationResult> computation)
        {
            this.computation = computation;
        }
        public override AsyncReturn Invoke(AsyncActivation<ActivationResult> ctxt)
        {
            return AsyncPrimitives.TryWith(ctxt, this.computation, new ExceptionToFailureOption());
        }
    }

    /// <summary>
    /// Outer delayed stage holding the six code parts. It delays the request stage and wraps it in
    /// CatchActivationErrors, so exceptions from building the request are caught as well as those
    /// from the network and parsing.
    /// </summary>
    [Serializable]
    internal sealed class ActivateDelayed : FSharpFunc<Unit, FSharpAsync<ActivationResult>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ushort ActivationPart1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ushort ActivationPart2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ushort ActivationPart3;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ushort ActivationPart4;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ushort ActivationPart5;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ushort ActivationPart6;

        [DebuggerNonUserCode]
        internal ActivateDelayed(ushort a, ushort b, ushort d, ushort e, ushort i, ushort n)
        {
            this.ActivationPart1 = a;
            this.ActivationPart2 = b;
            this.ActivationPart3 = d;
            this.ActivationPart4 = e;
            this.ActivationPart5 = i;
            this.ActivationPart6 = n;
        }
        public override FSharpAsync<ActivationResult> Invoke(Unit unitVar)
        {
            FSharpAsync<ActivationResult> computation = DefaultAsyncBuilder.Delay(new VerifyActivationRequest(this.ActivationPart1, this.ActivationPart2, this.ActivationPart3, this.ActivationPart4, this.ActivationPart5, this.ActivationPart6));
            return AsyncPrimitives.MakeAsync(new CatchActivationErrors(computation));
        }
    }

    /// <summary>
    /// Entry point: returns an async that does nothing until started. Each run repeats the whole
    /// request, so running the same value twice sends two requests. Parameters a, b, d, e, i and n
    /// are the six code parts in order and become parts 1 to 6.
    /// </summary>
    public static FSharpAsync<ActivationResult> attemptActivation(ushort a, ushort b, ushort d, ushort e, ushort i, ushort n)
    {
        return DefaultAsyncBuilder.Delay(new ActivateDelayed(a, b, d, e, i, n));
    }
}
