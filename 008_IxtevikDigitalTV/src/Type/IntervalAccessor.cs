/*
 * Declares three serializable result-code enums, for batch extraction, single extraction and
 * thumbnail creation. They share the names Success, Abort and UndefinedError but number them
 * independently: Abort is 1, 5 and 4 respectively. A value cast from one enum to another therefore
 * changes meaning.
 */
namespace Ixtevik.DigitalTV.Type{
    using global::Ixtevik;
    using global::Ixtevik.DigitalTV;
    using global::System.Linq;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Xml.Serialization;
    using global::System.Diagnostics;
    using global::System;

    /// <summary>
    /// Underlying values run 0 to 2 by position, so Success is 0, the default of an unset field.
    /// </summary>
    [global::System.SerializableAttribute()]
    public enum BatchExtractErrorCode {

        Success,

        Abort,

        UndefinedError,
    }
}
namespace Ixtevik.DigitalTV.Type{
    using global::Ixtevik;
    using global::Ixtevik.DigitalTV;
    using global::System.Linq;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Xml.Serialization;
    using global::System.Diagnostics;
    using global::System;

    /// <summary>
    /// Values are positional from Success = 0 to StorageFull = 8, so inserting a member renumbers
    /// every later one.
    /// </summary>
    [global::System.SerializableAttribute()]
    public enum ExtractErrorCode {

        Success,

        BlockedContent,

        MainStreamDeleted,

        WithoutVideoAndAudio,

        AlreadyExtracting,

        Abort,

        TunerDetached,

        UndefinedError,

        StorageFull,
    }
}
namespace Ixtevik.DigitalTV.Type{
    using global::Ixtevik;
    using global::Ixtevik.DigitalTV;
    using global::System.Linq;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Xml.Serialization;
    using global::System.Diagnostics;
    using global::System;

    /// <summary>
    /// Success through WithoutVideo take 0 to 3 by position; only the last four values are pinned
    /// explicitly.
    /// </summary>
    [global::System.SerializableAttribute()]
    public enum ThumbnailCreateErrorCode {

        Success,

        MainStreamDeleted,

        AlreadyCreating,

        WithoutVideo,

        /// <summary>
        /// Abort is declared after this member but sorts before it numerically, since 4 is less
        /// than 5.
        /// </summary>
        TunerDetached = 5,

        Abort = 4,

        UndefinedError = 6,

        StorageFull = 7,
    }
}
