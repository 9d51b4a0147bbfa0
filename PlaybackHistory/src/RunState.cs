/*
 * The states a session run can be in: active, succeeded, failed, inactive or canceled.
 */
using System;

namespace PlaybackHistory {
    [ Serializable ]
    public enum RunState { ACTIVE, SUCCEEDED, FAILED, INACTIVE, CANCELED }
}
