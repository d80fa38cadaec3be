/*
 * Marker document events with no added fields; only their union tag tells success from failure.
 */
using MessagePack;

namespace NotificationService.Contracts;

[MessagePackObject]
public class DocumentProcessedEvent : DocumentEvent { }

[MessagePackObject]
public class DocumentProcessingFailedEvent : DocumentEvent { }
